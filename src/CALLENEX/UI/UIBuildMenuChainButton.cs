/*
 * A tier-bound button that raises OnButtonClick with itself and shows a selected or unselected
 * color pair. On each tab change it relabels itself and shows only when its construction's tier is
 * the chosen one and its content is available. TreeDepth, 3 unless set in the inspector, is the
 * depth the build menu passes to the schema viewer.
 */
using I2.Loc;
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CALLENEX.UI
{
    public class UIBuildMenuChainButton : MonoBehaviour
    {
        public Action<UIBuildMenuChainButton> OnButtonClick;

        [SerializeField] private Button _btn;
        [SerializeField] private TextMeshProUGUI _label;
        [SerializeField] private Localize _localize;

        [field: SerializeField] public ConstructionData TargetConfig { get; private set; }
        [field: SerializeField] public int TreeDepth { get; private set; } = 3;

        private LocalizationManager _localizationManager;

        public TierData Tier => TargetConfig.Tier;

        public void Click()
        {
            OnButtonClick?.Invoke(this);
        }

        /// <summary>
        /// Selected and unselected swap light and dark between the background and the label.
        /// </summary>
        public void SetToggleStatus(bool isSelect)
        {
            _btn.targetGraphic.color = isSelect ? ColorHelper.LightUIColor : ColorHelper.DarkSecondUIColor;
            _label.color = isSelect ? ColorHelper.DarkMainUIColor : ColorHelper.LightUIColor;
        }

        public void EnableByCategory(BaseDataSO enabledTier)
        {
            // Storages, pillars and constructions with no output pins show their own name; others
            // list their outputs. Example: two output pins give a label of their two localized
            // stuff names joined by a comma and a space.
            bool usesOwnName = DataManager.Constructions.Storages.Contains(TargetConfig) || TargetConfig.ConstructionBehaviourGroup == ConstructionBehaviourGroupType.Pillar || TargetConfig.PinsOut.Count == 0;

            if (usesOwnName == false)
            {
                // Resolved on first need and reused on later tab changes.
                _localizationManager ??= ServiceLocator.Current.Get<LocalizationManager>();

                var stuffs = TargetConfig.PinsOut.Select(pin => _localizationManager.GetParameterValue(pin.StuffType.LocTerm()));
                _label.text = string.Join(", ", stuffs);
            }
            else
            {
                _localize.Term = TargetConfig.LocTerm();
            }

            gameObject.SetActive(DataManager.IsAvailableContent(TargetConfig) && enabledTier == Tier);
        }
    }
}
