/*
 * Holds the rules of one link type, with virtual hooks that do nothing by default and are
 * overridden per link type for spline shape, overlap, quest events, follower visuals and payment.
 * The build cost is looked up once, at construction, from the link build cost table by behaviour
 * type. SpendCost and ReturnCost move that cost between the link and the location's stuff, and
 * IsPaidOff is the only record of whether the charge has been taken. IsPaidOff is written to and
 * read back from the save schema by ToSaveSchema and ApplySave.
 */
using System.Collections.Generic;
using CALLENEX.Quests;
using UniRx;
using UnityEngine;

namespace CALLENEX.Graph
{
    public class BaseLinkBehaviour
    {
        public virtual float NormalLinkSize => 0.1f;
        public virtual float HoverLinkSize => 0.15f;
        public virtual float NormalLinkColliderSize => 0.3f;
        public virtual float HoverLinkColliderSize => 0.5f;

        protected readonly BaseLink _link;
        protected readonly Dreamteck.Splines.SplineComputer _computer;
        private readonly LinkBehaviourType _behaviourType;
        protected readonly CostElement _buildCost;

        /// <summary>
        /// Starts true, so a link type that does not reset it in its constructor counts as already
        /// paid and SpendCost never charges it.
        /// </summary>
        protected bool IsPaidOff = true;

        protected BaseLinkBehaviour(BaseLink link, Dreamteck.Splines.SplineComputer computer, LinkBehaviourType behaviourType)
        {
            _link = link;
            _computer = computer;
            _behaviourType = behaviourType;
            // _behaviourType must be assigned before this call, because GetCost matches table
            // entries against it.
            _buildCost = GetCost();
        }

        public virtual void SetupComputerPoints()
        {
        }

        public virtual void SetPointPosition(PinType pinType, Vector3 pos, bool isCheckOverlap = true)
        {
        }

        public virtual void SetExtremePointsPosition(Vector3 pos0, Vector3 pos1)
        {
        }

        public virtual void OnGlobalStuffStorage(DictionaryReplaceEvent<StuffType, int> stuffChange)
        {
        }

        public virtual void OnParentNodeDragComplete(BaseNode draggedNode)
        {
        }

        public virtual void OnLinkConnected()
        {
        }

        public virtual bool IsEnoughCostToConnect() => true;

        public virtual void ConnectQuestEvent(QuestManager questManager)
        {
        }

        public virtual void DisconnectQuestEvent(QuestManager questManager, List<BaseDataSO> pins)
        {
        }

        public virtual void OnFollowerStart()
        {
        }

        public virtual void OnFollowerChangePosition(Vector3 followerPosition)
        {
        }

        public virtual bool IsNeedCheckOverlapOnActivate() => false;

        public virtual void CheckOverlapClear()
        {
        }

        public virtual bool ResourceZoneOverlapBehaviour(BaseResourceZone rz) => false;

        public virtual bool CheckOverlap() => false;

        public virtual void UpdateLinkVisualStatus(BasePin spawnedPin)
        {
        }

        public virtual bool IsReadyToTransfer() => true;

        /// <summary>
        /// Returns the cost of the first table entry whose behaviour type matches, or null when
        /// none does; with a null cost both SpendCost and ReturnCost return without doing anything.
        /// </summary>
        public CostElement GetCost()
        {
            foreach (var linkBuildCost in DataManager.DataStorage.LinkBuildCost)
            {
                if (linkBuildCost.BehaviourType == _behaviourType)
                {
                    return linkBuildCost.Cost;
                }
            }

            return null;
        }

        /// <summary>
        /// Charges only a link that is not paid yet, so a link is never charged twice.
        /// </summary>
        public void SpendCost()
        {
            if (_buildCost == null || IsPaidOff)
            {
                return;
            }

            DataManager.GraphData.DescStuff(_link.Location, _buildCost);
            IsPaidOff = true;
        }

        public void ReturnCost()
        {
            if (_buildCost == null)
            {
                return;
            }

            if (!IsPaidOff)
            {
                return;
            }

            // Gives back the same cost SpendCost took and marks the link unpaid, so a later
            // SpendCost can charge it again.
            DataManager.GraphData.IncStuff(_link.Location, _buildCost);
            IsPaidOff = false;
        }

        public virtual LinkSaveSchema ToSaveSchema(LinkSaveSchema saveSchema)
        {
            saveSchema.IsPaidOff = IsPaidOff;
            return saveSchema;
        }

        public virtual void ApplySave(LinkSaveSchema linkSaveSchema)
        {
            IsPaidOff = linkSaveSchema.IsPaidOff;
        }
    }
}
