/*
 * A setting row shown as slider tabs. The stored Setting.Value indexes the option list to
 * preselect a tab, and choosing a tab writes that tab's index back to the setting.
 */
using System.Collections.Generic;
using CALLENEX.Data;
using UnityEngine;

namespace CALLENEX.UI
{
    public class UIToggleSettingRow : UIBaseSettingRow
    {
        [SerializeField] private UISliderTabs _uiSliderTabs;
        [Space]
        [SerializeField] private List<UITerm> _optionsCategories = new();
        private BaseDataSO _latestOpenTab;

        protected override void OnEnable()
        {
            // Setting.Value must be a valid index into the options, or the list indexer throws.
            _latestOpenTab = _optionsCategories[Setting.Value];

            _uiSliderTabs.OnTabChange += OnTabChange;
            _uiSliderTabs.Init(new(_optionsCategories), _latestOpenTab);
            
            base.OnEnable();
        }

        private void OnDisable()
        {
            _uiSliderTabs.OnTabChange -= OnTabChange;
        }

        private void OnTabChange(BaseDataSO baseData)
        {
            // IndexOf returns -1 for a tab that is not in the list.
            Setting.Value = _optionsCategories.IndexOf((UITerm)baseData);

            _latestOpenTab = baseData;
        }
    }
}
