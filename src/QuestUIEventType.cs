/*
 * Quest UI event type asset whose ID is "questuieventtype." plus the lowercased name, localized
 * under "Quests/".
 */
using UnityEngine;

[CreateAssetMenu(fileName = "QuestUIEventType", menuName = "CALLENEX/Data/QuestUIEventType", order = 4)]
public class QuestUIEventType : BaseDataSO
{
	public override void OnValidate() =>
		ID = "questuieventtype." + name.ToLower();

	public override string LocTerm() => $"Quests/{ID}";
}
