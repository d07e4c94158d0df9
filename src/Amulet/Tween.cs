using System;

namespace Amulet {
    /// <summary>
    /// Moves a value from one number to another over a duration of scaled time, handing each step
    /// to onUpdate. Pass it to TweenManager.AddTween; the last step gives exactly the end value.
    /// </summary>
    public class Tween {
        private readonly float _from;
        private readonly float _to;
        private readonly float _duration;
        private readonly Action<float> _onUpdate;
        private float _elapsed;

        public bool IsEnded { get; private set; }

        public Tween(float from, float to, float duration, Action<float> onUpdate) {
            _from = from;
            _to = to;
            _duration = duration;
            _onUpdate = onUpdate;
        }

        public void Iterate() {
            _elapsed += Time.DeltaTime;
            var progress = _duration > 0f ? Math.Min(1f, _elapsed / _duration) : 1f;
            _onUpdate?.Invoke(_from + (_to - _from) * progress);
            IsEnded = progress >= 1f;
        }
    }
}
