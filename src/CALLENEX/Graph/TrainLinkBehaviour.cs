/*
 * Builds the train link as a ten-point spline that leaves the Out end horizontally, turns, and
 * arrives horizontally at the In end, recomputing the eight inner points whenever an end moves.
 * The link starts unpaid. It is paid when it connects with enough stuff available, or
 * automatically once the location's stuff of the cost type rises enough; until then the cost
 * display stays visible and the link takes the overlap colour. Overlap is checked only against
 * other train links in the same location. SetupComputerPoints must run before the point setters,
 * because they index points 0 to 9.
 */
using Dreamteck.Splines;
using CALLENEX.Quests;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

namespace CALLENEX.Graph
{
    public class TrainLinkBehaviour : BaseLinkBehaviour
    {
        public override float NormalLinkSize => 0.2f;
        public override float HoverLinkSize => 0.3f;
        public override float NormalLinkColliderSize => 0.35f;
        public override float HoverLinkColliderSize => 0.55f;

        /// <summary>
        /// True once the link is paid, or while the location holds enough stuff to pay the build
        /// cost.
        /// </summary>
        private bool IsPaidEnough => IsPaidOff || DataManager.GraphData.IsGlobalStuffEnough(_link.Location, _buildCost);

        /// <summary>
        /// Turn radius in world units. It sets the vertical rise of each end turn and also shortens
        /// the straight run out of each end.
        /// </summary>
        private const float MAX_RADIUS = 1;

        public TrainLinkBehaviour(BaseLink link, SplineComputer computer)
            : base(link, computer, LinkBehaviourType.Train)
        {
            IsPaidOff = false;
            _computer.sampleRate = 100;
        }

        public override void OnGlobalStuffStorage(DictionaryReplaceEvent<StuffType, int> stuffChange)
        {
            // Only increases in the stuff type the build cost uses can complete an unpaid link;
            // decreases and changes to other stuff types are ignored.
            if (stuffChange.Key != _buildCost.Stuff)
            {
                return;
            }

            if (stuffChange.NewValue <= stuffChange.OldValue)
            {
                return;
            }

            if (!IsPaidOff && DataManager.GraphData.IsGlobalStuffEnough(_link.Location, _buildCost))
            {
                SpendCost();
            }
        }

        public override void OnParentNodeDragComplete(BaseNode draggedNode)
        {
            _link.CutOverlappedTiles();
        }

        public override bool IsEnoughCostToConnect() => IsPaidEnough;

        public override void OnLinkConnected()
        {
            // Without enough stuff the link connects unpaid and keeps showing its cost, and
            // OnGlobalStuffStorage pays it later.
            if (!IsPaidEnough)
            {
                return;
            }

            _link.View.ShowCost(false, false);
            SpendCost();
        }

        public override void UpdateLinkVisualStatus(BasePin spawnedPin)
        {
            // A link that cannot be paid is coloured as overlapping even when it overlaps nothing.
            _link.View.SetLinkOverlapColor(_link.IsOverlap || !IsPaidEnough);
            if (!_link.IsOverlap)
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

            // The cost display is shown while the link is unpaid, and the second argument passes
            // whether it can be paid now.
            _link.View.ShowCost(!IsPaidOff, IsPaidEnough);
        }

        public override bool CheckOverlap()
        {
            var trainLinks = DataManager.GraphData.GraphLocationLinks[_link.Location].Where(i => i.BehaviourType == LinkBehaviourType.Train);
            return OverlapHelper.IsOverlapSplineSplines(_link, trainLinks);
        }

        public override void ConnectQuestEvent(QuestManager questManager)
        {
            questManager.SendEvent(QuestEventType.ConnectConstructions, new List<BaseDataSO> { (BaseDataSO)_link.InPin.BaseNode.Construction.Config, (BaseDataSO)_link.OutPin.BaseNode.Construction.Config }, null);
            questManager.SendEvent(QuestEventType.ConnectTrainLink, (List<BaseDataSO>)null, DataManager.GraphData.CurrentLocation);
        }

        public override void SetupComputerPoints()
        {
            var firstPoint = _computer.GetPoint(0);

            // Every point starts at the position of point 0, so the spline stays collapsed until
            // both ends are set.
            SplinePoint[] points = new SplinePoint[10];
            Array.Fill(points, firstPoint);

            _computer.SetPoints(points);
        }

        public override void SetPointPosition(PinType pinType, Vector3 pos, bool isCheckOverlap = true)
        {
            pos.z = 0;

            // Point 0 is the Out end and the last point is the In end.
            var pointIndex = pinType == PinType.Out ? 0 : _computer.pointCount - 1;

            var point = _computer.GetPoint(pointIndex);
            point.SetPosition(pos);


            _computer.SetPoint(pointIndex, point);
            // The inner points are reshaped before the rebuild, and collisions, efficiency and the
            // cost marker are updated only after it, so they all read the new curve.
            UpdateIntermediatePoints();
            _computer.RebuildImmediate();

            _link.UpdateCollisions();
            _link.UpdateInRadiusConstructionsEfficiency(false);

            _link.View.UpdateCostPosition();

            if (isCheckOverlap)
            {
                _link.CheckOverlap();
            }
        }

        public override void SetExtremePointsPosition(Vector3 pos0, Vector3 pos1)
        {
            pos0.z = 0;
            pos1.z = 0;


            // Moves both ends without updating collisions or checking overlap.
            var points = _computer.GetPoints();
            points[0].SetPosition(pos0);
            points[points.Length - 1].SetPosition(pos1);
            _computer.SetPoints(points);

            UpdateIntermediatePoints();
            _computer.RebuildImmediate();
        }

        public override void OnFollowerStart()
        {
            _link.Follower.SetFollowerSprite(LinkBehaviourType.Train);
        }

        private void UpdateIntermediatePoints()
        {
            var points = _computer.GetPoints();

            // Point 0 is the Out end and point 9 the In end; dir flips the turns when the In end
            // lies lower.
            var fullDistY = points[9].position.y - points[0].position.y;
            var fullDistX = points[9].position.x - points[0].position.x;
            var dir = Mathf.Sign(fullDistY);

            // Length of the straight run from each end before its turn: half the horizontal span
            // minus the radius, with a floor of 0.5. For example, a span of 6 gives 2 and a span
            // of 1 gives 0.5.
            var extendDist = Mathf.Max(fullDistX / 2 - MAX_RADIUS, 0.5f);

            // Points 1 and 2 form the Out-end turn, and points 8 and 7 form the In-end turn.
            SetTurn(ref points[0], ref points[1], ref points[2], Vector3.right * extendDist, Vector3.up * (MAX_RADIUS * dir), 1);
            SetTurn(ref points[9], ref points[8], ref points[7], Vector3.left * extendDist, Vector3.down * (MAX_RADIUS * dir), -1);

            // First case applies when the two turns are at most 2 apart vertically with the Out
            // end to the left, or within 5 vertically and 3 horizontally. The end segments are
            // then spread evenly, and points 4 and 5 take the old turn positions.
            if (Mathf.Abs(points[8].position.y - points[1].position.y) <= 2 && points[0].position.x < points[9].position.x ||
                Mathf.Abs(points[8].position.y - points[1].position.y) <= MAX_RADIUS * 2 + 3 && Mathf.Abs(points[8].position.x - points[1].position.x) <= 3)
            {
                var extendDir = (Vector3.right * extendDist).normalized;

                // Saved before UniformPoints overwrites points 1 and 8, because points 4 and 5 are
                // placed at these old turn positions.
                var underBasePoint = points[1].position;
                var neckPoint = points[8].position;

                // Points 1 to 3 are spread evenly between point 0 and old point 1, and points 6 to
                // 8 between old point 8 and point 9; each end point gets the same tangent as its
                // segment.
                UniformPoints(ref points, 1, 3, points[0].position, points[1].position, out var first3Tan);
                UniformPoints(ref points, 6, 8, points[8].position, points[9].position, out var last3Tan);
                SetPoint(ref points[0], points[0].position, first3Tan);
                SetPoint(ref points[9], points[9].position, last3Tan);

                // extendDir has length 1 and the uniform tangent is the segment length / 3 / 2, so
                // this branch runs when point 0 is less than 6 from old point 1.
                if (extendDir.magnitude > first3Tan.magnitude)
                {
                    // Scales the horizontal direction to the end segment's tangent length. This
                    // gives points 4 and 5 a short handle on the side facing their end segment and
                    // a unit handle toward each other.
                    var first2Tan = extendDir * first3Tan.magnitude;

                    SetPoint(ref points[4], underBasePoint, first2Tan, extendDir);
                    SetPoint(ref points[5], neckPoint, extendDir, first2Tan);
                }
                else
                {
                    SetPoint(ref points[4], underBasePoint, extendDir);
                    SetPoint(ref points[5], neckPoint, extendDir);
                }
            }
            else if (points[2].position.x > points[7].position.x)
            {
                // Each added turn starts at half the vertical span minus 2; for example, a span of
                // 10 gives 3 for both.
                var firstPointDistToGround = Mathf.Abs(fullDistY) / 2 - 2;
                var secondPointDistToGround = Mathf.Abs(fullDistY) / 2 - 2;

                if (_link.InPin != null && _link.OutPin != null)
                {
                    // Distance from each end to the edge of its node on the side facing the other
                    // end. When the In end is higher, this uses the top of the Out node and the
                    // bottom of the In node; otherwise the reverse.
                    var outPinPos = points[0].position.y < points[9].position.y
                        ? Mathf.Abs(points[0].position.y - _link.OutPin.BaseNode.NodeBounds.max.y)
                        : Mathf.Abs(points[0].position.y - _link.OutPin.BaseNode.NodeBounds.min.y);
                    var inPinPos = points[0].position.y < points[9].position.y
                        ? Mathf.Abs(points[9].position.y - _link.InPin.BaseNode.NodeBounds.min.y)
                        : Mathf.Abs(points[9].position.y - _link.InPin.BaseNode.NodeBounds.max.y);

                    // Half the difference shifts the two turn heights in opposite directions. For
                    // example, in 3 and out 1 give 1, so the first height drops by 1 and the
                    // second rises by 1.
                    var difPinRatio = (inPinPos - outPinPos) / 2;

                    firstPointDistToGround -= difPinRatio;
                    secondPointDistToGround += difPinRatio;
                }

                // Heights below 0.25 are raised to 0.25.
                firstPointDistToGround = Mathf.Max(firstPointDistToGround, 0.25f);
                secondPointDistToGround = Mathf.Max(secondPointDistToGround, 0.25f);

                // Each of these turns swings by a radius of 1, toward the left for the Out side
                // and the right for the In side.
                SetTurn(ref points[2], ref points[3], ref points[4], Vector3.up * (firstPointDistToGround * dir), Vector3.left, 1);
                SetTurn(ref points[7], ref points[6], ref points[5], Vector3.down * (secondPointDistToGround * dir), Vector3.right, -1);

                // When point 6 is less than 3 left of point 3, or to its right, points 4 and 5 are
                // moved to 0.15 on either side of the midpoint of the two facing handles, along
                // the line between those handles.
                if (points[6].position.x - points[3].position.x > -3)
                {
                    var hybridTan = (points[3].tangent + points[6].tangent2) / 2;
                    var dirTan = (points[6].tangent - points[3].tangent2).normalized * .15f;

                    SetPoint(ref points[4], hybridTan - dirTan, dirTan);
                    SetPoint(ref points[5], hybridTan + dirTan, dirTan);
                }
            }
            else
            {
                // Otherwise points 3 to 6 are spread evenly on the straight line between points 2
                // and 7.
                UniformPoints(ref points, 3, 6, points[2].position, points[7].position, out var uniformTan);
            }

            _computer.SetPoints(points);
        }

        private void SquashPoints(ref SplinePoint[] points, int from, int to, Vector3 point)
        {
            for (var i = from; i <= to; i++)
            {
                SetPoint(ref points[i], point, Vector3.zero);
            }
        }

        /// <summary>
        /// Places a quarter turn after anchorPoint. For example, anchor (0,0), extend (2,0) and
        /// rotate (0,1) give firstPoint (2,0) with tangent (1,0) and rotatedPoint (3,1) with
        /// tangent (0,1). A tanSign of -1 reverses both tangents for the In end, whose turn is
        /// built backwards from point 9.
        /// </summary>
        private void SetTurn(ref SplinePoint anchorPoint, ref SplinePoint firstPoint, ref SplinePoint rotatedPoint, Vector3 extendVector, Vector3 rotateVector, float tanSign)
        {
            var radius = rotateVector.magnitude;

            var tan = extendVector.normalized * radius;
            var firstPos = anchorPoint.position + extendVector;
            var secondPos = firstPos + tan + rotateVector;

            SetPoint(ref firstPoint, firstPos, tan * tanSign);
            SetPoint(ref rotatedPoint, secondPos, rotateVector * tanSign);
        }

        /// <summary>
        /// Places the two handles symmetrically, half of tanDir before the position and half after
        /// it.
        /// </summary>
        private void SetPoint(ref SplinePoint splinePoint, Vector3 pos, Vector3 tanDir)
        {
            splinePoint.SetPosition(pos);
            splinePoint.SetTangentPosition(pos + -tanDir / 2);
            splinePoint.SetTangent2Position(pos + tanDir / 2);
        }

        /// <summary>
        /// Same as the overload above, except the outgoing handle uses tan2Dir, so the two sides
        /// can differ in length or direction.
        /// </summary>
        private void SetPoint(ref SplinePoint splinePoint, Vector3 pos, Vector3 tanDir, Vector3 tan2Dir)
        {
            splinePoint.SetPosition(pos);
            splinePoint.SetTangentPosition(pos + -tanDir / 2);
            splinePoint.SetTangent2Position(pos + tan2Dir / 2);
        }

        /// <summary>
        /// Spreads the points strictly between fromPos and toPos at equal steps; for example, three
        /// points between x 0 and x 4 land at 1, 2 and 3. uniformTan points from fromPos to toPos
        /// with length distance / count / 2, which is 0.67 in that example.
        /// </summary>
        private void UniformPoints(ref SplinePoint[] points, int from, int to, Vector3 fromPos, Vector3 toPos, out Vector3 uniformTan)
        {
            var pointsCount = to - from + 1;
            float tanDist = Vector3.Distance(fromPos, toPos) / pointsCount / 2;

            uniformTan = (toPos - fromPos).normalized * tanDist;

            for (var i = 0; i < pointsCount; i++)
            {
                var pointPos = Vector3.Lerp(fromPos, toPos, (i + 1) / (pointsCount + 1f));

                int arrayIndex = from + i;

                SetPoint(ref points[arrayIndex], pointPos, uniformTan);
            }
        }
    }
}
