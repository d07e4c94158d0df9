/*
 * Handles the ordinary two-point link. It cuts overlapped tiles after a node drag, returns true
 * for each resource zone that is not renovated, reports connections and disconnections to the
 * quest manager, and colours the link and its corners from overlap and pin storage space.
 */
using CALLENEX.Quests;
using System.Collections.Generic;
using UnityEngine;

namespace CALLENEX.Graph
{
    public class CommonLinkBehaviour : TwoPointsLinkBehaviour
    {
        public CommonLinkBehaviour(BaseLink link, Dreamteck.Splines.SplineComputer computer)
            : base(link, computer, LinkBehaviourType.Common)
        {
        }

        public override void OnParentNodeDragComplete(BaseNode draggedNode)
        {
            _link.CutOverlappedTiles();
        }

        public override bool ResourceZoneOverlapBehaviour(BaseResourceZone rz)
        {
            return !rz.Config.IsRenovated;
        }

        public override void ConnectQuestEvent(QuestManager questManager)
        {
            questManager.SendEvent(QuestEventType.ConnectConstructions, new List<BaseDataSO> { (BaseDataSO)_link.InPin.BaseNode.Construction.Config, (BaseDataSO)_link.OutPin.BaseNode.Construction.Config }, null);
        }

        public override void DisconnectQuestEvent(QuestManager questManager, List<BaseDataSO> pins)
        {
            // An empty list sends no disconnect event.
            if (pins.Count > 0)
            {
                questManager.SendEvent(QuestEventType.DisconnectConstructions, pins, null);
            }
        }

        public override void OnFollowerStart()
        {
            _link.Follower.SetFollowerSprite(LinkBehaviourType.Common);
        }

        public override void UpdateLinkVisualStatus(BasePin spawnedPin)
        {
            // The overlap colour is set first; an overlapping link returns before any corner
            // status is updated, so its corners keep whatever state they had.
            _link.View.SetLinkOverlapColor(_link.IsOverlap);
            if (_link.IsOverlap)
            {
                return;
            }

            if (spawnedPin != null)
            {
                // The newly spawned pin is checked against its own stuff type, while the link's
                // two ends below are checked against the link's stuff type.
                _link.View.SetCornerStatus(spawnedPin.Config.PinType, spawnedPin.HasStorageSpace(spawnedPin.Config.StuffType));
            }

            if (_link.OutPin != null)
            {
                _link.View.SetCornerStatus(PinType.Out, _link.OutPin.HasStorageSpace(_link.LinkStuffType));
            }

            if (_link.InPin != null)
            {
                _link.View.SetCornerStatus(PinType.In, _link.InPin.HasStorageSpace(_link.LinkStuffType));
            }
        }
    }
}
