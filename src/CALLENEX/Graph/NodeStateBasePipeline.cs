/*
 * Drives a node through its build states: Cursor while it is being placed, UnderConstruction while
 * a timed lerp counts up, Work once pins are spawned, and Locked until an unlocking quest
 * completes. SetCursorState must run first, because it adds and initialises the construction
 * component that later states and the Build quest event read. Pins are not created here;
 * GeneratePins raises OnNeedPinSpawn with a config and a position and leaves spawning to the
 * subscriber. The base calls SetWorkState virtually, so a derived pipeline's work-state steps also
 * run after construction finishes or after the unlock quest completes.
 */
using System;
using CALLENEX.Quests;
using UnityEngine;

namespace CALLENEX.Graph
{
    public class NodeStateBasePipeline
    {
        public Action<NodeGeneratorStateType> OnStateChange;
        public Action<PinConfig, Vector2> OnNeedPinSpawn;

        protected readonly BaseNode _baseNode;
        protected readonly ConstructionData _config;

        /// <summary>
        /// Non-null only while construction is running; both the end callback and Dispose clear it.
        /// </summary>
        protected Tokyo.TokyoLerp _underConstructionLerp;

        protected NodeStateBasePipeline(BaseNode baseNode, ConstructionData config)
        {
            _baseNode = baseNode;
            _config = config;
        }

        /// <summary>
        /// Stops any running construction lerp and unsubscribes from the unlock quest, so neither
        /// one calls back into this node after disposal.
        /// </summary>
        public void Dispose()
        {
            _underConstructionLerp?.Stop();
            _underConstructionLerp = null;

            if (_config.UnlockByQuest != null)
            {
                _config.UnlockByQuest.OnQuestComplete -= OnUnlockedQuestComplete;
            }
        }

        public virtual void SetCursorState()
        {
            // Offsets the drag by the negated config center, so the node is held at that center
            // point while following the cursor.
            _baseNode.SetDragMouseOffset(new Vector3(-_config.Center.x, -_config.Center.y, 0f));

            _baseNode.SetBaseConstruction(_config, AddConstructionClassByTypeID(_config));
            _baseNode.Construction.Init(_config, _baseNode);

            _baseNode.View.SetShadow(true);
            _baseNode.View.SetGeneratorState(NodeGeneratorStateType.Cursor, _config);
            _baseNode.View.Init();

            _baseNode.View.ShowEfficiency(true, true);
        }

        public virtual void SetUnderConstructionState()
        {
            _baseNode.View.SetShadow(false);
            _baseNode.View.SetGeneratorState(NodeGeneratorStateType.UnderConstruction, _config);

            // The lerp runs for BaseConstructionTime, and each update shows progress as a
            // truncated whole percent; for example, a progress of 0.457 shows 45.
            _underConstructionLerp = new Tokyo.TokyoLerp(_config.BaseConstructionTime);
            _underConstructionLerp.OnLerpUpdate += lrp =>
            {
                var progress = (int)(lrp.Progress * 100f);
                _baseNode.View.UpdateUnderConstructionProgressText(progress);
            };
            _underConstructionLerp.OnLerpEnd += x =>
            {
                // The field is cleared before completion runs, so GetUnderConstructionProgress
                // returns 0 once the node is working.
                _underConstructionLerp = null;
                OnUnderConstructionComplete();
            };
        }

        protected virtual void OnUnderConstructionComplete()
        {
            SetWorkState();
            ServiceLocator.Current.Get<QuestManager>().SendEvent(QuestEventType.Build, _config, _baseNode.Construction.Location);

            ServiceLocator.Current.Get<PlayerStatisticManager>().NodesBuiltInc();
        }

        public virtual void SetWorkState()
        {
            _baseNode.View.SetShadow(false);
            _baseNode.View.SetGeneratorState(NodeGeneratorStateType.Work, _config);
            // Pins are generated before OnNodeConstructionComplete, so the node already has its
            // pins when it is told it is complete.
            GeneratePins(_config.PinsIn, _config.PinsOut);
            _baseNode.OnNodeConstructionComplete();
        }

        public virtual void SetLockedState()
        {
            _baseNode.View.SetShadow(false);
            _baseNode.View.SetGeneratorState(NodeGeneratorStateType.Locked, _config);

            // With no unlock quest, or with one that is already complete, the node stays locked
            // and no subscription is made.
            if (_config.UnlockByQuest == null || _config.UnlockByQuest.IsComplete)
            {
                return;
            }

            _config.UnlockByQuest.OnQuestComplete += OnUnlockedQuestComplete;
        }

        public virtual void DestroyNode()
        {
        }

        protected virtual void OnUnlockedQuestComplete(QuestDataSO quest)
        {
            // Unsubscribes from the quest that fired, so the unlock runs once even if that quest
            // fires again.
            quest.OnQuestComplete -= OnUnlockedQuestComplete;
            SetWorkState();
            SetupNodeTexts();
        }

        protected void SetupNodeTexts()
        {
            foreach (var pin in _baseNode.PinsList)
            {
                pin.SetupTerm();
            }
        }

        private BaseConstruction AddConstructionClassByTypeID(ConstructionData config)
        {
            BaseConstruction baseConstruction;

            // Picks the construction component by behaviour group; any group not listed falls back
            // to BaseConstruction.
            switch (config.ConstructionBehaviourGroup)
            {
                case ConstructionBehaviourGroupType.BaseConstruction:
                    baseConstruction = _baseNode.gameObject.AddComponent<BaseConstruction>();
                    break;
                case ConstructionBehaviourGroupType.Storage:
                    baseConstruction = _baseNode.gameObject.AddComponent<StorageConstruction>();
                    break;
                case ConstructionBehaviourGroupType.Mission:
                    baseConstruction = _baseNode.gameObject.AddComponent<MissionConstruction>();
                    break;
                case ConstructionBehaviourGroupType.ResourceZonesConstruction:
                    baseConstruction = _baseNode.gameObject.AddComponent<BaseResourceZonesConstruction>();
                    break;
                case ConstructionBehaviourGroupType.RenovationConstruction:
                    baseConstruction = _baseNode.gameObject.AddComponent<BaseRenovationResourceZonesConstruction>();
                    break;
                case ConstructionBehaviourGroupType.Pillar:
                    baseConstruction = _baseNode.gameObject.AddComponent<PillarConstruction>();
                    break;
                default:
                    baseConstruction = _baseNode.gameObject.AddComponent<BaseConstruction>();
                    break;
            }

            return baseConstruction;
        }

        /// <summary>
        /// Returns 0 when no construction is running.
        /// </summary>
        public float GetUnderConstructionProgress() => _underConstructionLerp?.Progress ?? 0f;

        public virtual void SetUnderConstructionProgress(float progress)
        {
        }

        private void GeneratePins(System.Collections.Generic.List<PinConfig> inPins,
            System.Collections.Generic.List<PinConfig> outPins)
        {
            // Each pin takes the position of its own slot, so a config listed twice fills both.
            for (int i = 0; i < inPins.Count; i++)
                OnNeedPinSpawn?.Invoke(inPins[i],
                    NodeHelper.GetPinNodePosition(PinType.In, i, _config.NodeSize.x));

            for (int i = 0; i < outPins.Count; i++)
                OnNeedPinSpawn?.Invoke(outPins[i],
                    NodeHelper.GetPinNodePosition(PinType.Out, i, _config.NodeSize.x));
        }
    }
}
