/*
 * A research asset with cost, duration and value, an optional unlocking quest, and viewed and
 * completed flags that ResearchManager sets at run time.
 */
using System;
using System.Collections.Generic;
using CALLENEX.Quests;
using UnityEngine;

namespace CALLENEX.Research {
    [CreateAssetMenu(fileName = "ResearchConfig_", menuName = "BPT/Research Config Data", order = 0)]
    public class ResearchConfigSO : BaseDataSO {
        public List<CostElement> Cost = new List<CostElement>();
        public float Time;
        public float Value;
        
        [field: SerializeField] public BaseDataSO Category { get; private set; }
        [field: SerializeField] public QuestDataSO UnlockByQuest { get; private set; }
        
        /// <summary>
        /// A research with no unlock quest is always unlocked; otherwise every objective of that
        /// quest must be complete.
        /// </summary>
        public bool IsUnlocked => UnlockByQuest == null || UnlockByQuest != null && UnlockByQuest.IsComplete;
        /// <summary>
        /// These auto-properties have no SerializeField, so they are not saved in the asset and
        /// change only through MarkViewed and MarkCompleted.
        /// </summary>
        public bool IsViewed { get; private set; }
        public bool IsComplete { get; private set; }
        
        public string NameTerm => "Research/" + ID;
        public string DescriptionTerm => "Research/" + ID + "_desc";

        public override void OnValidate() {
            ID = "research." + name.ToLower();
        }

        public override string LocTerm() {
            return NameTerm;
        }
        
        public void MarkCompleted(bool isComplete = true) {
            IsComplete = isComplete;
        }

        public void MarkViewed(bool isViewed = true) {
            IsViewed = isViewed;
        }
    }
}
