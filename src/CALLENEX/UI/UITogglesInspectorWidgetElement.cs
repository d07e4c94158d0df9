/*
 * Shows one toggle handler as a labelled two-tab switch with on and off options, starting on the
 * tab that matches the handler's ToggleState. Any tab change calls the handler's click method, and
 * the subscription is removed when the element is disabled.
 */
using I2.Loc;
using System.Collections.Generic;
using Tokyo;
using UnityEngine;

namespace CALLENEX.UI
{
    public class UITogglesInspectorWidgetElement : MonoBehaviour
    {
        [SerializeField] private Localize _label = default;
        [SerializeField] private UISliderTabs _sliderTabs = default;

        [SerializeField] private BaseDataSO _onTerm = default;
        [SerializeField] private BaseDataSO _offTerm = default;

        private UIConstructionInspectorButtonHandler _objectToggleHandler;

        public void Init(UIConstructionInspectorButtonHandler objectToggleHandler)
        {
            _objectToggleHandler = objectToggleHandler;
            _label.TermSuffix = ":";
            _label.Term = objectToggleHandler.Term;

            BaseDataSO targetTerm = objectToggleHandler.ToggleState ? _onTerm : _offTerm;

            // Init runs before the handler is attached, so a tab change raised while the initial
            // tab is being set does not trigger a click.
            _sliderTabs.Init(new List<BaseDataSO> { _onTerm, _offTerm }, targetTerm, null);
            _sliderTabs.OnTabChange += OnTabChange;
        }

        private void OnTabChange(BaseDataSO obj)
        {
            // Which tab was chosen is ignored; each change calls the handler's click exactly once.
            _objectToggleHandler.OnInspectorButtonClick();
        }

        private void OnDisable()
        {
            _sliderTabs.OnTabChange -= OnTabChange;
        }
    }
}
