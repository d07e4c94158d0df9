using System;

namespace Amulet {
    public static class Mathf {
        public static float Cos(float rad) => MathF.Cos(rad);
        public static float Sin(float rad) => MathF.Sin(rad);

        /// <summary>
        /// Maps value from the range from1..to1 onto from2..to2, without clamping.
        /// </summary>
        public static float Remap(float value, float from1, float to1, float from2, float to2) =>
            from2 + (value - from1) / (to1 - from1) * (to2 - from2);

        /// <summary>
        /// Where value lies between a and b, clamped to 0..1; 0 when a equals b.
        /// </summary>
        public static float InverseLerp(float a, float b, float value) =>
            a == b ? 0f : Math.Clamp((value - a) / (b - a), 0f, 1f);
    }
}
