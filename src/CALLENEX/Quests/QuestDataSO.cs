/*
 * A quest asset that holds its objectives and plain Action events, which StartQuest, UpdateQuest
 * and CompleteQuest raise; IsComplete is worked out from the objectives' counters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALLENEX.Data;
using UnityEngine;

namespace CALLENEX.Quests {
    [CreateAssetMenu(fileName = "QuestData_", menuName = "BPT/Quest Data", order = 1)]
    public class QuestDataSO: BaseDataSO {
        public Action<QuestDataSO> OnQuestStarted;
        public Action<QuestDataSO> OnQuestUpdated;
        public Action<QuestDataSO> OnQuestComplete;
        
        public List<QuestObjectivesData> Objectives = new List<QuestObjectivesData>();
        
        public bool IsLastQuest;
        public AchievementsData UnlocksAchievement;
        public bool IsHardModeQuest;

        public string NameTerm => "Quests/" + ID;
        public string DescriptionTerm => "Quests/" + ID + "_desc";
        /// <summary>
        /// All is true for an empty list, so a quest with no objectives counts as complete.
        /// </summary>
        public bool IsComplete => Objectives.All(obj => obj.IsComplete);

        public override void OnValidate() {
            // An asset named "Intro" gets the ID "quest.intro" and the name term
            // "Quests/quest.intro".
            ID = "quest." + name.ToLower();
        }

        public void StartQuest() {
            OnQuestStarted?.Invoke(this);
        }

        public void UpdateQuest() {
            OnQuestUpdated?.Invoke(this);
        }

        public void CompleteQuest() {
            OnQuestComplete?.Invoke(this);
        }
    }
    
    [Serializable]
    public class QuestObjectivesData {
        public QuestEvent TargetEvent;
        public int TargetAmount = 1;
        /// <summary>
        /// This field is NonSerialized, so progress is not stored in the asset and starts at 0.
        /// </summary>
        [NonSerialized] public int Amount = 0;
        public bool IsComplete => TargetAmount <= Amount;
    }
}
