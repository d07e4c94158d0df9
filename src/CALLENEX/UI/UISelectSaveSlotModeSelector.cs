/*
 * Wraps a UISliderTabs built from the serialized term list and relays each tab change to the
 * callback given to Init. Init subscribes before initialising the tabs, so a change raised during
 * setup also reaches the callback. The subscription is removed on disable.
 */
using System;
using System.Collections.Generic;
using CALLENEX.Data;
using UnityEngine;

namespace CALLENEX.UI
{
    public class UISelectSaveSlotModeSelector : MonoBehaviour
    {
        [SerializeField] private UISliderTabs _uiSliderTabs;
        
        [Space]
        [SerializeField] private List<UITerm> _optionsCategories = new();
        
        private Action<BaseDataSO> _onTabChange;

        public void Init(Action<BaseDataSO> onTabChangeCallback)
        {
            _onTabChange = onTabChangeCallback;
            _uiSliderTabs.OnTabChange += OnTabChange;

            _uiSliderTabs.Init(new(_optionsCategories));
        }

        private void OnDisable()
        {
            _uiSliderTabs.OnTabChange -= OnTabChange;
        }

        private void OnTabChange(BaseDataSO baseData)
        {
            _onTabChange?.Invoke(baseData);
        }
    }
}
