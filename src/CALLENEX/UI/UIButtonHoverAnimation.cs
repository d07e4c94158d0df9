/*
 * Shrinks a UI element slightly while the pointer is over it and eases it back to full size when
 * the pointer leaves. It drives a single TokyoLerp on the RectTransform's scale. Enabling resets
 * the scale to one, and disabling stops and drops any running lerp.
 */
using Tokyo;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CALLENEX.UI
{
    public class UIButtonHoverAnimation : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField]
        private float _targetScale = .97f;

        [SerializeField]
        private float _time = .35f;

        private TokyoLerp _animationLerp;
        private RectTransform _rect;

        private void OnEnable()
        {
            _rect = GetComponent<RectTransform>();
            if (_rect == null) return;

            _rect.localScale = Vector3.one;
        }

        private void OnDisable()
        {
            _animationLerp?.Stop();
            _animationLerp = null;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            PlayButtonAnimation(true);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            PlayButtonAnimation(false);
        }

        private void PlayButtonAnimation(bool isHover)
        {
            if (_rect == null) return;

            // Stopping the previous lerp keeps two animations from writing the scale at once.
            _animationLerp?.Stop();

            // Entering targets _targetScale (0.97 by default) and leaving targets 1. Each lerp
            // starts from the current x scale, so reversing mid-animation continues from where the
            // element is instead of jumping.
            float targetScale = isHover ? _targetScale : 1;

            _animationLerp = new TokyoLerp(_rect.localScale.x, targetScale, _time, Tokyo.Math.EaseType.easeInOutSine, UpdateType.DeltaTime, true);
            _animationLerp.OnLerpUpdate += delegate (TokyoLerp lrp)
            {
                _rect.localScale = new Vector3(lrp.Value, lrp.Value, 1);
            };
        }
    }
}
