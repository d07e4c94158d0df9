/*
 * Moves the two end points of a link spline, keeping z at 0 and recomputing the tangents with
 * SplineHelper.UpdateTangents after each move.
 */
using UniRx;
using UnityEngine;

namespace CALLENEX.Graph
{
    public class TwoPointsLinkBehaviour : BaseLinkBehaviour
    {
        protected TwoPointsLinkBehaviour(BaseLink link, Dreamteck.Splines.SplineComputer computer, LinkBehaviourType behaviourType)
            : base(link, computer, behaviourType)
        {
        }

        public override void SetPointPosition(PinType pinType, Vector3 pos, bool isCheckOverlap = true)
        {
            pos.z = 0;

            var pointIndex = pinType == PinType.Out ? 0 : _computer.pointCount - 1;

            var point = _computer.GetPoint(pointIndex);
            point.SetPosition(pos);

            _computer.SetPoint(pointIndex, point);


            // Only the end point has been set at this stage. Tangents are recomputed before
            // collisions and efficiency are updated, and the overlap check runs last when
            // requested.
            SplineHelper.UpdateTangents(_computer);

            _link.UpdateCollisions();
            _link.UpdateInRadiusConstructionsEfficiency(false);

            if (isCheckOverlap)
            {
                _link.CheckOverlap();
            }
        }

        public override void SetExtremePointsPosition(Vector3 pos0, Vector3 pos1)
        {
            pos0.z = 0;
            pos1.z = 0;


            var points = _computer.GetPoints();
            points[0].SetPosition(pos0);
            points[points.Length - 1].SetPosition(pos1);
            _computer.SetPoints(points);

            // Rebuilds before recomputing the tangents and, unlike SetPointPosition, skips
            // collisions and the overlap check.
            _computer.RebuildImmediate();
            SplineHelper.UpdateTangents(_computer);
        }
    }
}
