/*
 * Holds an ordered list of quests forming an arc, the quest that unlocks it and an order value.
 * QuestManager relays each quest start, update and completion through it, and each call forwards
 * to the quest before raising the arc's matching action for listeners.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALLENEX;
using CALLENEX.Services;
using UnityEngine;

namespace CALLENEX.Quests
{
    [CreateAssetMenu(fileName = "QuestsArcData_", menuName = "BPT/Quests Arc Data", order = 1)]
    public class QuestsArcDataSO : BaseDataSO
    {
        public Action<QuestDataSO> OnQuestStarted;
        public Action<QuestDataSO> OnQuestUpdated;
        public Action<QuestDataSO> OnQuestComplete;

        public List<QuestDataSO> QuestsList = new List<QuestDataSO>();
        public int Order;

        /// <summary>
        /// Null makes the arc available at Init; otherwise QuestManager starts it once this quest
        /// completes.
        /// </summary>
        public QuestDataSO UnlockWithQuest;

        /// <summary>
        /// this property is alias for the property used to track if all objectives completed or not
        /// </summary>
        public bool IsComplete => QuestsList.All(q => q.IsComplete);


        public override void OnValidate()
        {
            // E.g. an asset named Arc1 gets the ID questarc.arc1.
            ID = "questarc." + name.ToLower();
        }
        public void StartQuest(QuestDataSO quest)
        {
            quest.StartQuest();
            OnQuestStarted?.Invoke(quest);
        }

        public void UpdateQuest(QuestDataSO quest)
        {
            quest.UpdateQuest();
            OnQuestUpdated?.Invoke(quest);
        }
        public void CompleteQuest(QuestDataSO quest)
        {
            quest.CompleteQuest();
            OnQuestComplete?.Invoke(quest);

        }
    }
}
