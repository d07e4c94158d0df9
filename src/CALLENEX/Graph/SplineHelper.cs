/*
 * Reshapes a spline through its first and last points. UpdateTangents measures how far apart the
 * two endpoints are on each axis. It sets the sample rate from that spread, gives both ends
 * horizontal handles sized from it, writes the two points back and rebuilds the spline.
 * GetClipRangeByOffset works on its own and turns an absolute trim into a centred 0..1 range.
 */
using Dreamteck.Splines;
using Tokyo.Math;
using UnityEngine;

namespace CALLENEX.Graph
{
    public static class SplineHelper
    {
        public static void UpdateTangents(SplineComputer computer)
        {
            int   pointsCount   = computer.pointCount;
            int   firstPointIdx = 0;
            int   lastPointIdx  = pointsCount - 1;

            SplinePoint p0    = computer.GetPoint(firstPointIdx, SplineComputer.Space.Local);
            SplinePoint p1    = computer.GetPoint(lastPointIdx, SplineComputer.Space.Local);
            Vector2     distVec = GetProjectionDistance(p0, p1);

            // The sample rate is set before the endpoints change, so CalculateLength measures the
            // spline as it was on entry.
            SetSampleRate(computer, p0, p1, distVec);

            // Half the larger axis spread, kept within 0.5..70. Spreads of 10 in x and 4 in y give
            // 5; spreads of 0.2 give 0.5.
            float     tangentLength = Mathf.Clamp(Mathf.Max(distVec.x, distVec.y) * 0.5f, 0.5f, 70f);

            //Default tangents
            Vector3 T0P0 = new Vector3(p0.position.x - 1 * tangentLength, p0.position.y, p0.position.z);
            // The handles are horizontal wherever the points lie: each endpoint gets one handle
            // tangentLength to its left and one tangentLength to its right.
            Vector3 T1P0 = new Vector3(p0.position.x + 1 * tangentLength, p0.position.y, p0.position.z);
            Vector3 T0P1 = new Vector3(p1.position.x + -1 * tangentLength, p1.position.y, p1.position.z);
            Vector3 T1P1 = new Vector3(p1.position.x - -1 * tangentLength, p1.position.y, p1.position.z);

            //Update tangents
            p0.SetTangentPosition(T0P0);
            p0.SetTangent2Position(T1P0);
            p1.SetTangentPosition(T0P1);
            p1.SetTangent2Position(T1P1);
            
            //Push new points to splineComputer
            computer.SetPoint(firstPointIdx, p0, SplineComputer.Space.Local);
            computer.SetPoint(lastPointIdx, p1, SplineComputer.Space.Local);
            
            //Update splineComputer
            computer.RebuildImmediate();
        }

        #region Helpers

        /// <summary>
        /// The absolute spread of the two points on x and on y; z is not used.
        /// </summary>
        private static Vector2 GetProjectionDistance(SplinePoint p0, SplinePoint p1)
        {
            float scaleX = Mathf.Max(p0.position.x, p1.position.x) - Mathf.Min(p0.position.x, p1.position.x);
            float scaleY = Mathf.Max(p0.position.y, p1.position.y) - Mathf.Min(p0.position.y, p1.position.y);

            return new Vector2(scaleX, scaleY);
        }

        /// <summary>
        /// Вспомогательный метод для задания частоты семплирования сплайна.
        /// Чем больше разность по оси игрика между точками сплайна, тем выше становится частота семплирования.
        /// </summary>
        private static void SetSampleRate(SplineComputer computer, SplinePoint p0, SplinePoint p1, Vector2 projectionDistance)
        {
            float   delta       = projectionDistance.y;
            // This offset counts only when the first point lies to the right of the last one.
            // Otherwise it adds nothing.
            float   horDelta    = p0.position.x - p1.position.x;
            if (horDelta < 0)
                horDelta = 0;
            
            float   splineCalculatedLength  = computer.CalculateLength(0, 1);
            // The floor for the remap is 10% above the spline length, but at least length plus 4
            // and at most 200. A length of 50 gives 55; a length of 20 gives 24.
            float   maxSampleRate           = Mathf.Clamp(splineCalculatedLength + splineCalculatedLength * 0.1f, splineCalculatedLength + 4, 200f);
            // The vertical spread plus the offset where the first point lies right of the last,
            // taken over 0..30, is remapped onto maxSampleRate..200 and cut to an int.
            computer.sampleRate             = (int) TokyoMath.Remap(horDelta + delta, 0, 30f, maxSampleRate, 200f);
        }

        public static Vector2 GetClipRangeByOffset(float fullLength, float offset = 1f)
        {
            // Returns a centred 0..1 window that trims offset/2 from each end. Length 10 with
            // offset 1 gives 0.05..0.95. An offset equal to or above the length collapses the
            // window to 0.5..0.5.
            float min           = Mathf.Clamp01((fullLength - offset) / fullLength);
            
            float startRange    = (1 - min) / 2;
            float endRange      = 1 - startRange;

            return new Vector2(startRange, endRange);
        }
        
        #endregion
    }

}
