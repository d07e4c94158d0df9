using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace CALLENEX.UI
{
    /// <summary>
    /// Settings row driven by a slider; either writes on every move or only when the pointer is
    /// released.
    /// </summary>
    public class UISliderSettingRow : UIBaseSettingRow
    {
        [Space]
        [SerializeField] private Slider _valueSlider;
        [SerializeField] private bool _isOnPointerUp;

        private int _value;

        protected override void OnEnable()
        {
            // The slider is set before the listener is added, so loading the stored value does not
            // write it back; the cached value starts from it too, for a release without a drag.
            _valueSlider.value = Setting.Value;
            _value = Setting.Value;
            _valueSlider.onValueChanged.AddListener(OnValueChange);
            
            base.OnEnable();
        }

        private void OnDisable()
        {
            _valueSlider.onValueChanged.RemoveListener(OnValueChange);
        }

        private void OnValueChange(float newValue)
        {
            // Fractional slider values are truncated toward zero, e.g. 3.7 becomes 3.
            _value = (int)newValue;
            
            // In pointer-up mode the value is only cached here and written in OnSliderPointerUp.
            if (_isOnPointerUp)
            {
                return;
            }
            
            Setting.Value = _value;
        }
        
        public void OnSliderPointerUp()
        {
            if (!_isOnPointerUp)
            {
                return;
            }

            Setting.Value = _value;
        }
    }    
}
