/*
 * Builds one button for each inspector handler of a construction that is not a toggle. It returns
 * without calling base.Init when the construction has no handlers or none of them are buttons.
 */
using I2.Loc;
using System.Collections.Generic;
using Tokyo;
using UnityEngine;

namespace CALLENEX.UI
{
    public class UITopButtonsInspectorWidget : UIBaseInspectorWidget
    {
        [SerializeField] private Transform _buttonsContainer = default;

        public override void Init(BaseConstruction baseConstruction)
        {
            if (baseConstruction.InspectorButtonHandlers.Count == 0)
            {
                return;
            }

            // The opposite filter to the toggle widget's, so a handler appears either as a toggle
            // there or as a button here, never both.
            List<UIConstructionInspectorButtonHandler> topButtonsHandlers = baseConstruction.InspectorButtonHandlers.FindAll(i => !i.IsToggle);

            if (topButtonsHandlers.Count == 0)
            {
                return;
            }

            CollectionInstantiate.Update(_buttonsContainer, topButtonsHandlers, (UITopButtonsInspectorWidgetElement view, UIConstructionInspectorButtonHandler model) => { view.Init(model); });

            base.Init(baseConstruction);
        }
    }
}
