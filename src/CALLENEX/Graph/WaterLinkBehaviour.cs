/*
 * Makes a two-point link cost stuff only while it crosses the water resource zone named by the
 * configured ID. CheckOverlapClear clears _isOverlapWater, and ResourceZoneOverlapBehaviour sets
 * it when that zone is seen. The flag decides whether payment is needed: a dry link counts as paid
 * enough, while a wet one pays on connect, after a node drag, or when the location's stuff rises
 * enough. A paid link that ends up dry gets its cost back. Transfer waits for payment, and both
 * the water flag and the paid state are saved.
 */
using System.Collections.Generic;
using CALLENEX.Quests;
using UniRx;
using UnityEngine;

namespace CALLENEX.Graph
{
    public class WaterLinkBehaviour : TwoPointsLinkBehaviour
    {
        private readonly string _waterRZConfigID;
        private bool _isOverlapWater;

        /// <summary>
        /// True whenever the link is off water, so a dry link never blocks transfer or shows the
        /// unaffordable colour.
        /// </summary>
        private bool IsPaidEnough => !_isOverlapWater || IsPaidOff || DataManager.GraphData.IsGlobalStuffEnough(_link.Location, _buildCost);

        public WaterLinkBehaviour(BaseLink link, Dreamteck.Splines.SplineComputer computer, string waterRZConfigID)
            : base(link, computer, LinkBehaviourType.Water)
        {
            _waterRZConfigID = waterRZConfigID;
            // Starts unpaid even when off water, because IsPaidEnough already covers the dry case.
            IsPaidOff = false;
        }

        public override void OnGlobalStuffStorage(DictionaryReplaceEvent<StuffType, int> stuffChange)
        {
            if (stuffChange.Key != _buildCost.Stuff)
            {
                return;
            }

            if (stuffChange.NewValue <= stuffChange.OldValue)
            {
                return;
            }

            // A dry link is never charged from a stuff increase.
            if (!_isOverlapWater)
            {
                return;
            }

            if (!IsPaidOff && DataManager.GraphData.IsGlobalStuffEnough(_link.Location, _buildCost))
            {
                SpendCost();
            }
        }

        public override void SetPointPosition(PinType pinType, Vector3 pos, bool isCheckOverlap = true)
        {
            base.SetPointPosition(pinType, pos, isCheckOverlap);
            _link.View.UpdateCostPosition();
        }

        public override void OnParentNodeDragComplete(BaseNode draggedNode)
        {
            _link.CutOverlappedTiles();

            // A wet link that can pay is paid and its cost is hidden. A paid link that is no
            // longer over water is refunded and becomes unpaid. A wet link that cannot pay stays
            // as it is until stuff rises.
            if (_isOverlapWater && IsPaidEnough)
            {
                _link.View.ShowCost(false, false);
                SpendCost();
                return;
            }

            if (IsPaidOff && !_isOverlapWater)
            {
                ReturnCost();
            }
        }

        public override void OnLinkConnected()
        {
            if (_isOverlapWater && IsPaidEnough)
            {
                _link.View.ShowCost(false, false);
                SpendCost();
                return;
            }

            if (IsPaidOff && !_isOverlapWater)
            {
                ReturnCost();
            }
        }

        public override void OnFollowerStart()
        {
            _link.Follower.SetFollowerSprite(LinkBehaviourType.Common);
        }

        public override void OnFollowerChangePosition(Vector3 followerPosition)
        {
            if (_isOverlapWater)
            {
                // Tiles are looked up under the water zone's ID. The follower gets water status as
                // soon as any tile contains its position, and otherwise the status is cleared.
                foreach (var tile in _link.OverlappedTiles[_waterRZConfigID])
                {
                    if (OverlapHelper.OverlapTileWithPoint(tile.x, tile.y, followerPosition.x, followerPosition.y))
                    {
                        _link.Follower.SetWaterStatus(true);
                        return;
                    }
                }

                _link.Follower.SetWaterStatus(false);
            }
            else
            {
                _link.Follower.SetWaterStatus(false);
            }
        }

        public override void CheckOverlapClear()
        {
            _isOverlapWater = false;
        }

        public override bool IsNeedCheckOverlapOnActivate() => _isOverlapWater;

        public override bool ResourceZoneOverlapBehaviour(BaseResourceZone rz)
        {
            // The water zone sets the flag and returns false; any other zone returns true only
            // when it is not renovated.
            var result = false;

            if (rz.Config.ID == _waterRZConfigID)
            {
                _isOverlapWater = true;
            }

            if (!rz.Config.IsRenovated)
            {
                result = true;
            }

            if (rz.Config.ID == _waterRZConfigID)
            {
                result = false;
            }

            return result;
        }

        public override void ConnectQuestEvent(QuestManager questManager)
        {
            questManager.SendEvent(QuestEventType.ConnectConstructions, new List<BaseDataSO> { (BaseDataSO)_link.InPin.BaseNode.Construction.Config, (BaseDataSO)_link.OutPin.BaseNode.Construction.Config }, null);
            questManager.SendEvent(QuestEventType.ConnectWaterLink, (List<BaseDataSO>)null, DataManager.GraphData.CurrentLocation);
        }

        public override void UpdateLinkVisualStatus(BasePin spawnedPin)
        {
            _link.View.SetLinkOverlapColor(_link.IsOverlap || !IsPaidEnough);
            // Corner statuses are updated only when the link neither overlaps nor is waiting for
            // payment.
            if (!_link.IsOverlap && IsPaidEnough)
            {
                if (spawnedPin != null)
                {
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

            // The cost is shown only for an unpaid link over water.
            _link.View.ShowCost(_isOverlapWater && !IsPaidOff, IsPaidEnough);
        }

        public override bool IsReadyToTransfer()
        {
            return IsPaidEnough;
        }

        public override LinkSaveSchema ToSaveSchema(LinkSaveSchema saveSchema)
        {
            // The water status is stored next to the IsPaidOff value that the base writes.
            saveSchema.IsOverlapWater = _isOverlapWater;
            return base.ToSaveSchema(saveSchema);
        }

        public override void ApplySave(LinkSaveSchema linkSaveSchema)
        {
            base.ApplySave(linkSaveSchema);
            _isOverlapWater = linkSaveSchema.IsOverlapWater;
        }
    }
}
