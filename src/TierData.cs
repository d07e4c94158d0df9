/*
 * Tier asset listing its constructions and location-to-quest pairs. OnValidate sets the ID to
 * "tier." plus the lowercased name. LocTerm gives the full localization key and LocTermShort
 * appends "_short", as in "Tiers/tier.one_short".
 */
using CALLENEX.Quests;
using System.Collections.Generic;

[UnityEngine.CreateAssetMenu(fileName = "Tier", menuName = "CALLENEX/Data/TierData", order = 5)]
public class TierData : BaseDataSO
{
	[System.Serializable]
	public class UnlockedByQuestPair
	{
		public LocationData Location;
		public QuestDataSO Quest;
	}
	
	[field: UnityEngine.SerializeField]
	public List<UnlockedByQuestPair> UnlockedByQuestLocation { get; private set; } = new();

	[UnityEngine.SerializeField]
	public List<ConstructionData> Constructions = new();

	public override void OnValidate() => 
		ID = $"tier.{name.ToLower()}";

	public override string LocTerm() => $"Tiers/{ID}";

	public string LocTermShort() => $"Tiers/{ID}_short";
}
