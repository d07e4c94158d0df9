/*
 * Shows and hides a quest objective marker in the graph: the object deactivates itself in Awake,
 * turns on with a fade-in when the initial quest starts, and fades out and then deactivates when
 * the final quest completes. Subclasses place themselves in Setup, report their center and the
 * objects they alter, and apply the fade through SetRenderersAlpha, which does nothing here. Both
 * fades reuse the single _animationLerp and stop any running one first, so two fades never drive
 * the alpha at once.
 */
using System;
using CALLENEX.Data;
using CALLENEX.Quests;
using Tokyo;
using UnityEngine;

namespace CALLENEX.Graph {
    public class BaseObjectiveEntity : BaseGraphEntity {
        [SerializeField] protected GraphData _graphData;
        
        [Header("BaseObjectiveEntity")]
        [SerializeField] protected QuestDataSO _initialQuest;
        [SerializeField] protected QuestDataSO _finalQuest;

        protected bool _isReady = true;
        private const float ANIMATION_LENGTH = .35f;
        private TokyoLerp _animationLerp;
        
        public QuestDataSO Quest => _initialQuest;

        /// <summary>
        /// The handlers are subscribed on the quest assets, so they still fire while this object is
        /// inactive and can switch it back on.
        /// </summary>
        protected override void Awake() {
            gameObject.SetActive(false);
            if (_initialQuest != null) {
                _initialQuest.OnQuestStarted += OnQuestStarted;
            }

            if (_finalQuest != null) {
                _finalQuest.OnQuestComplete += OnQuestComplete;
            }
            
            base.Awake();
        }

        protected override void OnDestroy() {
            _animationLerp?.Stop();
            if (_initialQuest != null) {
                _initialQuest.OnQuestStarted -= OnQuestStarted;
            }

            if (_finalQuest != null) {
                _finalQuest.OnQuestComplete -= OnQuestComplete;
            }
            
            base.OnDestroy();
        }

        public virtual void Setup() { }

        public virtual Vector2 GetCenter() { return transform.position; }
        public virtual UnityEngine.Object[] GetChangedObjects() { return new UnityEngine.Object[]{}; }
        
        protected virtual void OnQuestStarted(QuestDataSO quest) {
            // && binds before ||, so this returns when the marker is not ready, or when
            // key-events-only mode is on and the quest is not a hard-mode quest.
            if (!_isReady || _graphData.IsKeyEventsOnlyQuestMode && !quest.IsHardModeQuest) { return; }
            
            _animationLerp?.Stop();
            _animationLerp = new TokyoLerp(ANIMATION_LENGTH);
            _animationLerp.OnLerpUpdate += (lrp) => { SetRenderersAlpha(lrp.Progress); };
            gameObject.SetActive(true);
        }
        
        protected virtual void OnQuestComplete(QuestDataSO quest) {
            _animationLerp?.Stop();
            _animationLerp = new TokyoLerp(ANIMATION_LENGTH);
            _animationLerp.OnLerpUpdate += (lrp) => { SetRenderersAlpha(1 - lrp.Progress); };
            _animationLerp.OnLerpEnd += (_) => { gameObject.SetActive(false); };
        }
        
        protected virtual void SetRenderersAlpha(float alpha) { }
    }
}
