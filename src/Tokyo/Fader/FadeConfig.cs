using UnityEngine;

namespace Tokyo.Fader
{
    /// <summary>A fade of the screen overlay's alpha from one value to another over a duration.</summary>
    public class FadeConfig
    {
        public readonly float From;
        public readonly float To;
        public readonly float Duration;

        public Color FaderColor = Color.black;

        public FadeConfig(float from, float to, float duration)
        {
            From = from;
            To = to;
            Duration = duration;
        }
    }
}
