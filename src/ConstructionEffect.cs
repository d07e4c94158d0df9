/*
 * Construction effect asset pairing a color, a weather type and a production speed value, with ID
 * "constructioneffect." plus the lowercased asset name.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ConstructionEffect_", menuName = "BPT/Construction Effect", order = 3)]
public class ConstructionEffect : BaseDataSO
{
	[field: SerializeField]
	public Color Color { get; private set; }

	[field: SerializeField]
	public WeatherData Weather { get; private set; }

	[field: SerializeField]
	public float ProductionSpeedValue { get; private set; }

	public override void OnValidate()
	{
		ID = $"constructioneffect.{name.ToLower()}";
	}
}
