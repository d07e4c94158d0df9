/*
 * Weather asset pairing a weather object prefab with a tile, with ID "weather." plus the
 * lowercased asset name.
 */
using UnityEngine;
using UnityEngine.Tilemaps;

[CreateAssetMenu(fileName = "WeatherData_", menuName = "BPT/Weather Data", order = 2)]
public class WeatherData : BaseDataSO
{
	[field: SerializeField]
	public BaseWeatherObject Prefab { get; private set; }

	[field: SerializeField]
	public TileBase TileBase { get; private set; }

	public override void OnValidate()
	{
		ID = $"weather.{name.ToLower()}";
	}
}
