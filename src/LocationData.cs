/*
 * Location asset holding resource zones, constructions, bounds, a camera start, RG settings and an
 * optional parent location. When the location's own list of constructions or resource zones is
 * empty, the getters use the parent chain instead. GetRootCampaignLocation climbs parents until it
 * finds one flagged as root. Unlocking follows the same rule as PinConfig: there is no quest, or
 * the quest is complete.
 */
using CALLENEX.Quests;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Location", menuName = "CALLENEX/Data/LocationData", order = 4)]
public class LocationData : BaseDataSO
{
	[System.Serializable]
	public class RGGeneratedResourceZoneParam
	{
		public ResourceZoneDataSO ResourceZone;
		public int MinTiles;
	}

	[field: SerializeField]
	public List<ResourceZoneDataSO> ResourceZones { get; private set; } = new();

	[SerializeField]
	public List<ConstructionData> Constructions = new();
	[field: SerializeField]
	public Color Color { get; private set; }

	[field: SerializeField]
	public int Order { get; private set; }

	[SerializeField]
	public LocationData ParentLocation;

	[field: SerializeField]
	public Vector2 StartCameraPosition { get; private set; }

	[field: SerializeField]
	public bool IsRootCampaignLocation { get; private set; }

	[field: SerializeField]
	public BoundsInt Bounds { get; private set; }

	[field: SerializeField]
	public BoundsInt Bounds130 { get; private set; }

	[field: SerializeField]
	public ResourceZoneDataSO RGOutlineResourceZone { get; private set; }

	[field: SerializeField]
	public bool RGIsCoastlineResourceZones { get; private set; }

	[field: SerializeField]
	public int RGRoomsBlocksCount { get; private set; } = 1;

	[field: SerializeField]
	public List<RGGeneratedResourceZoneParam> RGGeneratedResourceZones { get; private set; } = new();

	public bool IsUnlocked => UnlockByQuest == null || (UnlockByQuest != null && UnlockByQuest.IsComplete);

	/// <summary>
	/// An asset named Forest gets ID "location.forest" and localization key
	/// "Locations/location.forest".
	/// </summary>
	public override void OnValidate() => ID = string.Format("location.{0}", name.ToLower());

	public override string LocTerm() => $"Locations/{ID}";

	[SerializeField]
	public QuestDataSO UnlockByQuest;

	/// <summary>
	/// Returns the location's own list itself, not a copy, so callers that change it change the
	/// asset. An empty list defers to the parent, recursively, and only the top of the chain
	/// returns a new empty list.
	/// </summary>
	public List<ConstructionData> GetLocationConstructions()
	{
		if (Constructions.Count > 0)
			return Constructions;

		if (Constructions.Count == 0 && ParentLocation != null)
			return ParentLocation.GetLocationConstructions();

		return new List<ConstructionData>();
	}

	/// <summary>
	/// Same fallback as GetLocationConstructions, applied to resource zones.
	/// </summary>
	public List<ResourceZoneDataSO> GetResourceZones()
	{
		if (ResourceZones.Count > 0)
			return ResourceZones;

		if (ResourceZones.Count == 0 && ParentLocation != null)
			return ParentLocation.GetResourceZones();

		return new List<ResourceZoneDataSO>();
	}

	/// <summary>
	/// Precondition: the location itself or some ancestor has IsRootCampaignLocation set; otherwise
	/// the walk reaches a missing parent.
	/// </summary>
	public LocationData GetRootCampaignLocation() =>
		! IsRootCampaignLocation
			? ParentLocation.GetRootCampaignLocation()
			: this;
}
