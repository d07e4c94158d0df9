/*
 * Turns linear progress from 0 to 1 into an eased value by picking one formula per curve.
 * TokyoLerp's Value feeds its clamped Progress through Ease, then lerps from start to end by the
 * result.
 */
using UnityEngine;

namespace Tokyo.Math
{
    public static class TokyoEasings
    {
        private const float BACK_OVERSHOOT = 1.70158f;

        /// <summary>Maps t from 0..1 onto the curve, giving 0 at t = 0 and 1 at t = 1.</summary>
        public static float Ease(float t, EaseType easeType = EaseType.Linear)
        {
            // Aliases share their values, so one case covers every spelling. Linear and unlisted
            // values fall to default and return t unchanged.
            switch (easeType)
            {
                case EaseType.SineIn:
                    return 1f - Mathf.Cos(t * Mathf.PI / 2f);
                case EaseType.SineOut:
                    return Mathf.Sin(t * Mathf.PI / 2f);
                case EaseType.EaseInOutSine:
                    return (1f - Mathf.Cos(t * Mathf.PI)) / 2f;
                case EaseType.OutQuad:
                    return 1f - (1f - t) * (1f - t);
                case EaseType.EaseOutCubic:
                    return 1f - Mathf.Pow(1f - t, 3f);
                case EaseType.InOutCubic:
                    return t < 0.5f ? 4f * t * t * t : 1f - Mathf.Pow(2f - 2f * t, 3f) / 2f;
                case EaseType.Quint:
                    return t < 0.5f ? 16f * Mathf.Pow(t, 5f) : 1f - Mathf.Pow(2f - 2f * t, 5f) / 2f;
                case EaseType.EaseOutExpo:
                    // Without this check, t = 1 would give 1 - 2^-10, about 0.999, so the end
                    // would not be reached exactly.
                    return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
                case EaseType.EaseInOutExpo:
                    // The formula gives about 0.0005 at t = 0, so the ends are returned exactly.
                    if (t <= 0f || t >= 1f)
                    {
                        return Mathf.Clamp01(t);
                    }

                    return t < 0.5f ? Mathf.Pow(2f, 20f * t - 10f) / 2f : (2f - Mathf.Pow(2f, 10f - 20f * t)) / 2f;
                case EaseType.EaseInCirc:
                    // For t above 1, the square root's argument goes negative and the result is
                    // NaN.
                    return 1f - Mathf.Sqrt(1f - t * t);
                case EaseType.EaseOutCirc:
                    return Mathf.Sqrt(1f - (t - 1f) * (t - 1f));
                case EaseType.easeInOutCirc:
                    return t < 0.5f
                        ? (1f - Mathf.Sqrt(1f - 4f * t * t)) / 2f
                        : (Mathf.Sqrt(1f - Mathf.Pow(2f - 2f * t, 2f)) + 1f) / 2f;
                case EaseType.EaseOutBack:
                    // At t = 0 this is 1 - 2.70158 + 1.70158 = 0. Before t = 1 the value rises
                    // above 1, then lands on 1.
                    return 1f + (BACK_OVERSHOOT + 1f) * Mathf.Pow(t - 1f, 3f) + BACK_OVERSHOOT * (t - 1f) * (t - 1f);
                default:
                    return t;
            }
        }
    }
}
