/*
 * A dropdown settings row. On enable, it rebuilds the options from the setting's values, selects
 * the stored index and then starts listening, so each index the player picks is written back to
 * Setting.Value.
 */
using System.Linq;
using TMPro;
using UnityEngine;

namespace CALLENEX.UI
{
    public class UIDropdownSettingsRow : UIBaseSettingRow
    {
        [SerializeField] private TMP_Dropdown _dropdown;

        protected override void OnEnable()
        {
            _dropdown.options = Setting.GetValues().Select(optionValue => new TMP_Dropdown.OptionData(optionValue)).ToList();
            // This is set before the listener is added, so showing the stored value does not write
            // it back.
            _dropdown.value = Setting.Value;
            _dropdown.onValueChanged.AddListener(OnValueChange);
            
            base.OnEnable();
        }

        private void OnDisable()
        {
            // This pairs with the AddListener in OnEnable, so handlers do not stack across
            // re-enables.
            _dropdown.onValueChanged.RemoveAllListeners();
        }

        private void OnValueChange(int idx)
        {
            Setting.Value = idx;
        }
    }
}
