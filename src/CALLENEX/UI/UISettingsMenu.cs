/*
 * A settings window that collects every setting row beneath it, including inactive ones, and shows
 * only the rows whose category matches the selected tab. Whenever a setting's value changes, it
 * applies that setting through SettingsManager. The last tab is kept in a field and passed to the
 * tabs on the next Open.
 */
using System.Collections.Generic;
using System.Linq;
using CALLENEX.Data;
using UnityEngine;

namespace CALLENEX.UI
{
    public class UISettingsMenu : UIBaseWindow
    {
        [Header("Category Tabs")]
        [SerializeField] private UISliderTabs _uiSliderTabs;
        [SerializeField] private List<UITerm> _optionsCategories = new();

        private List<UIBaseSettingRow> _settingsRows = new();
        private BaseDataSO _latestOpenTab;
        private SettingsManager _settingsManager;
        
        public override void Open(UIManager uiManager, UIBaseWindowParams windowParams, UIWindowEvents windowEvents)
        {
            _settingsManager = ServiceLocator.Current.Get<SettingsManager>();

            // Inactive rows are included because OnTabChange switches off the rows of other
            // categories.
            _settingsRows = GetComponentsInChildren<UIBaseSettingRow>(true).ToList();

            // The handler is subscribed before Init, so a tab selected during initialisation
            // already filters the rows.
            _uiSliderTabs.OnTabChange += OnTabChange;
            _uiSliderTabs.Init(new(_optionsCategories), _latestOpenTab);
            
            foreach (UIBaseSettingRow row in _settingsRows)
            {
                // Rows are collected again on each Open and subscribed here; OnDisable removes
                // these subscriptions.
                row.Setting.OnValueUpdate += OnOptionValueUpdate;
            }

            base.Open(uiManager, windowParams, windowEvents);
            OnWindowOpened?.Invoke();
        }

        private void OnDisable()
        {
            _uiSliderTabs.OnTabChange -= OnTabChange;
            
            foreach (UIBaseSettingRow row in _settingsRows)
            {
                row.Setting.OnValueUpdate -= OnOptionValueUpdate;
            }
        }

        private void OnTabChange(BaseDataSO baseData)
        {
            if (baseData == null)
            {
                _latestOpenTab = _optionsCategories.First();
            }
            
            foreach (UIBaseSettingRow row in _settingsRows)
            {
                row.gameObject.SetActive(row.Setting.Category == baseData);
            }
                
            _latestOpenTab = baseData;
        }

        private void OnOptionValueUpdate(Setting setting, int value)
        {
            // Only the setting is passed on; the value argument is not used.
            _settingsManager.ApplySetting(setting);
        }
    }
}
