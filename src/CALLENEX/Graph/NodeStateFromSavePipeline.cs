/*
 * A node state pipeline for nodes restored from a save. Entering the cursor state moves straight
 * on to locked, under construction or work, depending on content availability, the unlock quest
 * and whether the save held construction progress. Each state reports itself through
 * OnStateChange.
 */
using CALLENEX.Quests;
using UnityEngine;

namespace CALLENEX.Graph {
    public class NodeStateFromSavePipeline : NodeStateBasePipeline {
        private readonly bool _hasActiveUnderConstructionProgress;

        public NodeStateFromSavePipeline(BaseNode baseNode, ConstructionData config, bool hasActiveUnderConstructionProgress) :
            base(baseNode, config) {
            _hasActiveUnderConstructionProgress = hasActiveUnderConstructionProgress;
        }

        public override void SetCursorState() {
            base.SetCursorState();
            OnStateChange?.Invoke(NodeGeneratorStateType.Cursor);
            // && binds before ||, so the node is locked when its content is unavailable, or when
            // an unlock quest is set and not yet complete.
            if (!DataManager.IsAvailableContent(_config) ||
                _config.UnlockByQuest != null && !_config.UnlockByQuest.IsComplete) {
                SetLockedState();
                return;
            }

            if (_hasActiveUnderConstructionProgress) {
                SetUnderConstructionState();
                return;
            }

            SetWorkState();
        }

        public override void SetUnderConstructionState() {
            base.SetUnderConstructionState();
            OnStateChange?.Invoke(NodeGeneratorStateType.UnderConstruction);
        }

        protected override void OnUnderConstructionComplete() {
            base.OnUnderConstructionComplete();
            _baseNode.Construction.Activate();
        }

        public override void SetWorkState() {
            base.SetWorkState();
            // Node texts are set up here only for nodes restored with construction progress.
            if (_hasActiveUnderConstructionProgress) {
                SetupNodeTexts();
            }

            OnStateChange?.Invoke(NodeGeneratorStateType.Work);
        }

        public override void SetLockedState() {
            base.SetLockedState();
            OnStateChange?.Invoke(NodeGeneratorStateType.Locked);
        }

        protected override void OnUnlockedQuestComplete(QuestDataSO quest) {
            base.OnUnlockedQuestComplete(quest);
            _baseNode.Construction.Activate();
        }

        /// <summary>
        /// Jumps the construction lerp straight to the saved progress; nothing happens if no lerp
        /// exists yet.
        /// </summary>
        public override void SetUnderConstructionProgress(float progress) {
            _underConstructionLerp?.SetProgress(progress);
        }
    }
}
