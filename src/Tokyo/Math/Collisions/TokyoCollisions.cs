using UnityEngine;

namespace Tokyo.Math.Collisions
{
    public static class TokyoCollisions
    {
        /// <summary>True when the circle touches or overlaps the rectangle.</summary>
        public static bool CircleRectangle(Vector2 center, float radius, Rect rect)
        {
            float dx = center.x - Mathf.Clamp(center.x, rect.xMin, rect.xMax);
            float dy = center.y - Mathf.Clamp(center.y, rect.yMin, rect.yMax);
            return dx * dx + dy * dy <= radius * radius;
        }

        /// <summary>
        /// True when segment a1-a2 crosses or touches segment b1-b2 in the XY plane (Vector3
        /// arguments drop z). Parallel segments never count.
        /// </summary>
        public static bool IntersectLines2D(Vector2 a1, Vector2 a2, Vector2 b1, Vector2 b2)
        {
            Vector2 r = a2 - a1;
            Vector2 s = b2 - b1;
            float denominator = r.x * s.y - r.y * s.x;
            if (denominator == 0f)
            {
                return false;
            }

            Vector2 d = b1 - a1;
            float t = (d.x * s.y - d.y * s.x) / denominator;
            float u = (d.x * r.y - d.y * r.x) / denominator;
            return t >= 0f && t <= 1f && u >= 0f && u <= 1f;
        }
    }
}
