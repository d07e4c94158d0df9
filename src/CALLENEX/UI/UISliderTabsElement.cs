/*
 * One tab in a UISliderTabs strip. It shows the data's icon, or a localized label when there is no
 * icon, and forwards its clicks to the owning strip.
 */
using System;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace CALLENEX.UI
{
    public class UISliderTabsElement : MonoBehaviour
    {
        [SerializeField]
        private Localize _localize;

        [SerializeField]
        private Image Icon;

        public BaseDataSO BaseData { get; private set; }

        private UISliderTabs _sliderTabs;

        public void Init(UISliderTabs sliderTabs, BaseDataSO baseData, Func<BaseDataSO, string> localizationCallback = null)
        {
            _sliderTabs = sliderTabs;
            BaseData = baseData;

            bool hasIcon = baseData.Icon != null;

            if (hasIcon)
            {
                Icon.sprite = baseData.Icon;
            }
            else
            {
                // The label term comes from the caller's callback when one is given, otherwise
                // from the data's own LocTerm.
                _localize.Term = localizationCallback == null ? BaseData.LocTerm() : localizationCallback.Invoke(BaseData);
            }

            Icon.gameObject.SetActive(hasIcon);
            _localize?.gameObject.SetActive(!hasIcon);
        }

        public void OnClick()
        {
            // Passes its own GameObject so the strip can move the selector onto it.
            _sliderTabs?.ClickElement(gameObject, BaseData);
        }

        public void SetIconColor(Color clr)
        {
            Icon.color = clr;
        }
    }
}
