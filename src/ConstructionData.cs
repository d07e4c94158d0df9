/*
 * Describes one building type: costs, input and output pins, recipes, upkeep, unlock conditions,
 * render size and colors, and timing. OnValidate derives the ID from the asset name.
 * GetProductionTime starts from the base time, or from the source resource zone's renovation time,
 * and shortens it for each completed speed-up research.
 */
using CALLENEX.Data;
using CALLENEX.Quests;
using CALLENEX.Research;
using CALLENEX.SoundText;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(fileName = "ConstructionData_", menuName = "CALLENEX/Data/Construction Data", order = 1)]
public class ConstructionData : BaseDataSO
{
	public ConstructionBehaviourGroupType ConstructionBehaviourGroup;

	public List<CostElement> CostList = new();

	[Space]
	public List<PinConfig> PinsIn = new();

	public List<PinConfig> PinsOut = new();

	public List<ProductionRecipe> Recipes = new();

	public List<CostElement> MaintenanceCost = new();

	[Header("External data")]
	public ResourceZoneDataSO SourceResourceZone;
	public LocationData goToMissionLocation;

	[Space]
	public bool IsGameplayNode;

	public bool IsHideInactiveRecipes;
	public bool IsHidePinTitles;
	public bool IsHideProductionStatus;

	[Space]
	public ResearchConfigSO UnlockByResearch;

	public QuestDataSO UnlockByQuest;

	public List<ResearchConfigSO> ResearchesProductionSpeedUp = new();

	public List<ConstructionEffect> AvailableEffects = new();

	[Space]
	public ConstructionData RGSpawnPair;

	[Header("Render")]
	[Space]
	public Color BodyColor = new(50f / 255f, 74f / 255f, 128f / 255f);

	public Vector2 NodeSize;

	/// <summary>
	/// Center relative to a top-left origin, hence the negated y: a NodeSize of (4, 2) gives (2,
	/// -1).
	/// </summary>
	public Vector2 Center => new(NodeSize.x / 2f, -NodeSize.y / 2f);

	[Space]
	public float BaseConstructionTime;

	public float BaseProductionTime;

	public float InfluenceDiameter;
	public float InfluenceRadius => InfluenceDiameter / 2;

	public bool IsRenovationDefault;
	public bool IsMiningDefault;

	public UITerm RenovationTerm;
	public UITerm MiningTerm;

	[Space]
	public Color HeaderColor;

	[Space]
	public BaseSoundTextAnimation SoundTextAnimation;

	public TierData Tier => DataManager.GetTier(this);

	/// <summary>
	/// Takes the part after the first underscore, so "ConstructionData_Mill" gives
	/// "construction.mill". A name with no underscore is used whole, and anything after a second
	/// underscore is dropped.
	/// </summary>
	public override void OnValidate()
	{
		string[] split = name.ToLower().Split('_');
		ID = split.Length == 1
			? $"construction.{name.ToLower()}"
			: $"construction.{split[1]}";
	}

	/// <summary>
	/// Each completed research subtracts its Value as a fraction of the base time, not of the
	/// running result. With a base of 10 and two completed researches of 0.2 each, the result is 10
	/// - 2 - 2 = 6. Nothing clamps the result. Renovation reads SourceResourceZone, so that field
	/// must be set for renovation calls.
	/// </summary>
	public float GetProductionTime(bool isRenovation)
	{
		var baseProductionTime = isRenovation
			? SourceResourceZone.RenovationTime
			: BaseProductionTime;

		var overProductionTime = baseProductionTime;

		foreach (var research in ResearchesProductionSpeedUp.Where(i => i.IsComplete))
		{
			overProductionTime -= baseProductionTime * research.Value;
		}

		return overProductionTime;
	}

	public override string LocTerm() => $"Construction/{ID}";
}
