using System;
using Tokyo.Math;
using UnityEngine;

namespace Tokyo
{
    /// <summary>
    /// A tween that ticks itself once made: every frame it advances Progress (0 to 1 over the
    /// duration), raises OnLerpUpdate, and on reaching 1 raises OnLerpEnd once and ends. A zero
    /// duration still gives one last update and the end, on the next frame.
    /// </summary>
    public class TokyoLerp
    {
        public event Action<TokyoLerp> OnLerpUpdate;
        public event Action<TokyoLerp> OnLerpEnd;

        private readonly float _start;
        private readonly float _end;
        private readonly float _duration;
        private readonly EaseType _easeType;
        private readonly bool _isIgnoreTimescale;
        private readonly bool _repeat;
        private float _elapsed;
        private float _timeScale = 1f;

        /// <summary>The linear share of the duration passed, from 0 to 1.</summary>
        public float Progress { get; private set; }

        /// <summary>Progress eased, mapped from start to end (0 to 1 when none are given).</summary>
        public float Value => Mathf.LerpUnclamped(_start, _end, TokyoEasings.Ease(Progress, _easeType));

        /// <summary>True once the end was reached or Stop was called.</summary>
        public bool IsEnded { get; private set; }

        public bool IsPaused { get; private set; }

        /// <param name="updateType">Accepted for the callers; see UpdateType.</param>
        /// <param name="isIgnoreTimescale">Advance by unscaled time, so it runs while the game is paused.</param>
        /// <param name="autostart">False makes it wait, paused, for Resume.</param>
        /// <param name="repeat">Start over on reaching the end instead of ending.</param>
        public TokyoLerp(float duration, EaseType easeType = EaseType.Linear, UpdateType updateType = UpdateType.Update,
            bool isIgnoreTimescale = false, bool autostart = true, bool repeat = false)
            : this(0f, 1f, duration, easeType, updateType, isIgnoreTimescale, autostart, repeat)
        {
        }

        public TokyoLerp(float start, float end, float duration, EaseType easeType = EaseType.Linear,
            UpdateType updateType = UpdateType.Update, bool isIgnoreTimescale = false, bool autostart = true, bool repeat = false)
        {
            _start = start;
            _end = end;
            _duration = duration;
            _easeType = easeType;
            _isIgnoreTimescale = isIgnoreTimescale;
            _repeat = repeat;
            IsPaused = !autostart;

            TokyoRunner.Instance.Add(this);
        }

        /// <summary>Ends the lerp where it is, without the end event.</summary>
        public void Stop() => IsEnded = true;

        public void Pause() => IsPaused = true;

        public void Resume() => IsPaused = false;

        public void SetProgress(float progress)
        {
            Progress = Mathf.Clamp01(progress);
            _elapsed = Progress * _duration;
        }

        /// <summary>A speed factor on top of the clock: 0.5 plays at half speed.</summary>
        public void SetManualTimeScale(float timeScale) => _timeScale = timeScale;

        internal void Tick()
        {
            if (IsEnded || IsPaused)
            {
                return;
            }

            _elapsed += (_isIgnoreTimescale ? Time.unscaledDeltaTime : Time.deltaTime) * _timeScale;
            Progress = _duration > 0f ? Mathf.Clamp01(_elapsed / _duration) : 1f;
            OnLerpUpdate?.Invoke(this);

            // An update handler that paused or stopped the lerp holds off the end.
            if (Progress < 1f || IsEnded || IsPaused)
            {
                return;
            }

            if (_repeat)
            {
                SetProgress(0f);
                return;
            }

            IsEnded = true;
            OnLerpEnd?.Invoke(this);
        }
    }
}
