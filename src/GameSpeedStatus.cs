/*
 * Game speed asset holding a speed ratio, with ID "gamespeedstatus." plus the lowercased asset
 * name.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "GameSpeedStatus", menuName = "CALLENEX/Data/GameSpeedStatus", order = 10)]
public class GameSpeedStatus : BaseDataSO
{
	[field: SerializeField] public float SpeedRatio { get; private set; }

	public override void OnValidate()
	{
		ID = $"gamespeedstatus.{name.ToLower()}";
	}
}
