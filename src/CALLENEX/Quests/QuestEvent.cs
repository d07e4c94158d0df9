/*
 * Describes one quest event: its type, the data IDs it concerns and an optional location.
 * QuestManager uses it both as an objective's target and as a reported event, and compares the
 * two. LocTerm turns it into a localization term for objective text, filling construction name
 * parameters where that term needs them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;

namespace CALLENEX.Quests {

	[Serializable]
	public class QuestEvent {
		public QuestEventType EventType;
		public LocationData Location;
		public List<string> EventID = new List<string>();

		/// <summary>
		/// Stores the given list itself rather than a copy; ApplySave uses this form to rebuild
		/// events from a save.
		/// </summary>
		public QuestEvent(QuestEventType questEventType, List<string> events, LocationData location = null) {
			EventType = questEventType;
			EventID = events;
			Location = location;
		}

		/// <summary>
		/// Collects each data object's ID in order; a null list leaves EventID empty.
		/// </summary>
		public QuestEvent(QuestEventType questEventType, List<BaseDataSO> events, LocationData location = null) {
			EventType = questEventType;
			Location = location;

			if (events == null)
			{
				return;
			}

			foreach (BaseDataSO e in events) {
				EventID.Add(e.ID);
			}
		}

		/// <summary>
		/// Returns an empty term for types not handled below. Each branch reads the first ID, or
		/// the first two for connect and disconnect, so EventID must hold that many. For those
		/// types, the construction name parameters are set on paramsManager before the generic term
		/// is returned.
		/// </summary>
		public string LocTerm(LocalizationParamsManager paramsManager) {
			string term = string.Empty;

			if (EventType == QuestEventType.Build) {
				term = DataManager.GetConfig<ConstructionData>(EventID.First()).LocTerm();
			} 
			else if(EventType == QuestEventType.ConnectConstructions || EventType == QuestEventType.DisconnectConstructions) {
				paramsManager.SetParameterValue("CONSTRUCTION_1", LocalizationManager.GetLatestNestedTerm(DataManager.GetConfig<ConstructionData>(EventID[0]).LocTerm()), true);
				paramsManager.SetParameterValue("CONSTRUCTION_2", LocalizationManager.GetLatestNestedTerm(DataManager.GetConfig<ConstructionData>(EventID[1]).LocTerm()), true);

				term = (EventType == QuestEventType.ConnectConstructions) ? "Quests/quest.common.objective.connect" : "Quests/quest.common.objective.disconnect";
			}
			else if(EventType == QuestEventType.Collect || EventType == QuestEventType.SendToMission) {
				term = DataManager.GetConfig<StuffType>(EventID.First()).LocTerm();
			}
			else if (EventType == QuestEventType.UI) {
				term = DataManager.GetConfig<QuestUIEventType>(EventID.First()).LocTerm();
			}
			else if(EventType == QuestEventType.Research) {
				term = DataManager.GetConfig<Research.ResearchConfigSO>(EventID.First()).LocTerm();
			}
			else if(EventType == QuestEventType.ConnectWaterLink) {
				term = "Quests/quest.common.objective.connectwaterlink";
			}
			else if (EventType == QuestEventType.ConnectTrainLink) {
				term = "Quests/quest.common.objective.connecttrainlink";
			}
			else if(EventType == QuestEventType.MoveConstruction) {
				paramsManager.SetParameterValue("CONSTRUCTION_1", LocalizationManager.GetLatestNestedTerm(DataManager.GetConfig<ConstructionData>(EventID[0]).LocTerm()), true);
				term = "Quests/quest.common.objective.moveconstructionto";
			}

			return term;
		}
	}
}
