/*
 * Resource zone asset: renovation time and amount, resources per tile, tiles and influence color.
 */
using UnityEngine;
using UnityEngine.Tilemaps;

[CreateAssetMenu(fileName = "ResourceZoneData_", menuName = "BPT/ResourceZone Data", order = 1)]
public class ResourceZoneDataSO : BaseDataSO
{
	public float RenovationTime;
	public int RenovationAmount;
	public int ResourcesByTile;
	public TileBase TileBase;
	public TileBase NestedTileBase;
	public Color InfluenceDiameterColor;

	public override void OnValidate()
	{
		ID = $"resourcezone.{name.ToLower()}";
	}

	/// <summary>
	/// True only when ResourcesByTile is at least 1; zero or a negative value gives false.
	/// </summary>
	public bool IsRenovated => ResourcesByTile > 0;

	public override string LocTerm() => $"ResourceZones/{ID}";
}
