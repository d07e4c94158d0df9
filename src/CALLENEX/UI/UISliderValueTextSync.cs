/*
 * Mirrors a slider's value in a text field, optionally followed by a percent sign. It writes the
 * value once on enable and again on each change while enabled.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CALLENEX.UI
{
    public class UISliderValueTextSync : MonoBehaviour
    {
        [SerializeField]
        private Slider _slider;

        [SerializeField]
        private TextMeshProUGUI _text;

        [SerializeField]
        private bool _isPercent;

        private void OnEnable()
        {
            // Writing before subscribing shows the current value right away.
            OnValueChange(_slider.value);
            _slider.onValueChanged.AddListener(OnValueChange);
        }

        private void OnDisable()
        {
            _slider.onValueChanged.RemoveListener(OnValueChange);
        }

        private void OnValueChange(float newValue)
        {
            if (_text == null) return;

            _text.text = _isPercent ? $"{newValue} %" : newValue.ToString();
        }
    }
}
