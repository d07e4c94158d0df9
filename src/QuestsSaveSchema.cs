/*
 * Save data for quests: active quests with their arc and per-objective amounts, collected quest
 * events, completed arc IDs and the quest mode flag. QuestEventSaveSchema copies a QuestEvent's
 * type, event IDs and location ID. Its JsonConstructor rebuilds the readonly fields from JSON.
 */
using CALLENEX.Quests;
using Newtonsoft.Json;
using System.Collections.Generic;

public class QuestEventSaveSchema : BaseGraphSaveSchema
{
	public readonly QuestEventType EventType;
	public readonly List<string> EventID;
	public readonly string LocationID;

	[JsonConstructor]
	public QuestEventSaveSchema(QuestEventType eventType, List<string> eventID, string locationID)
	{
		EventType = eventType;
		EventID = eventID;
		LocationID = locationID;
	}

	public QuestEventSaveSchema(QuestEvent questEvent)
	{
		EventType = questEvent.EventType;
		// The event ID list is shared with the quest event by reference, not copied.
		EventID = questEvent.EventID;
		// A missing location is saved as an empty string rather than null.
		LocationID = questEvent.Location == null ? string.Empty : questEvent.Location.ID;
	}
}

public class QuestsSaveSchema : BaseGraphSaveSchema
{
	public class ActiveQuestSchema
	{
		public class ActiveQuestObjectiveSchema
		{
			/// <summary>
			/// An ID of 0 is left out of the JSON and reads back as 0, the int default.
			/// </summary>
			[JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
			public int ID;

			public int Amount;
		}

		public string ID;

		public string ArcID;

		public List<ActiveQuestObjectiveSchema> Objectives = new List<ActiveQuestObjectiveSchema>();
	}

	public List<ActiveQuestSchema> ActiveQuests = new List<ActiveQuestSchema>();

	public List<QuestEventSaveSchema> CollectedEvents = new List<QuestEventSaveSchema>();

	public List<string> CompletedArcs = new List<string>();

	/// <summary>
	/// The quest mode of the save; loading restores it and the save slot preview shows it.
	/// </summary>
	public bool IsKeyEventsOnlyQuestMode;
}
