/*
 * Lists the constructions, tiers and researches that count as available content, plus flags and
 * texts for the social icons, demo end window and prologue logo. IsAvailableContent tries each of
 * the three types in turn with an as-cast. It returns true only when the asset is found in the
 * list for its type, so any other asset type, or null, gives false.
 */
using CALLENEX.Data;
using CALLENEX.Quests;
using CALLENEX.Research;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "AvailableContent", menuName = "CALLENEX/Data/AvailableContent", order = 120)]
public class AvailableContentData : BaseDataSO
{
	[field: SerializeField]
	public List<ConstructionData> Constructions { get; private set; } = new();

	[field: SerializeField]
	public List<TierData> Tiers { get; private set; } = new();

	[field: SerializeField]
	public List<ResearchConfigSO> Researches { get; private set; } = new();

	[Space]
	[SerializeField]
	public string ShowedPrefix = string.Empty;

	[field: SerializeField]
	public QuestDataSO LastQuest { get; private set; }

	[field: SerializeField]
	public bool IsHideSocialIcons { get; private set; }

	[field: SerializeField]
	public bool IsHideDemoEndWindow { get; private set; }

	/// <summary>
	/// This default applies until the asset sets another name in the inspector.
	/// </summary>
	[field: SerializeField]
	public string ShownDemoEndGameName { get; private set; } = "Masterplan Tycoon";

	[field: SerializeField]
	public bool IsPrologueLogo { get; private set; }

	public bool IsAvailableContent(BaseDataSO baseData)
	{
		var constructionData = baseData as ConstructionData;
		if (constructionData != null && Constructions.Contains(constructionData))
			return true;

		var tierData = baseData as TierData;
		if (tierData != null && Tiers.Contains(tierData))
			return true;

		var researchData = baseData as ResearchConfigSO;
		if (researchData != null && Researches.Contains(researchData))
			return true;

		return false;
	}
}
