/*
 * Builds one toggle element for each inspector handler of a construction that is marked as a
 * toggle. It returns without calling base.Init when there are no handlers, when the construction
 * belongs to the Pillar behaviour group, or when no handler is a toggle.
 */
using System.Collections.Generic;
using Tokyo;
using UnityEngine;

namespace CALLENEX.UI
{
    public class UITogglesInspectorWidget : UIBaseInspectorWidget
    {
        [SerializeField] private Transform _togglesContainer = default;

        public override void Init(BaseConstruction baseConstruction)
        {
            if (baseConstruction.InspectorButtonHandlers.Count == 0)
            {
                return;
            }

            if (baseConstruction.Config.ConstructionBehaviourGroup == ConstructionBehaviourGroupType.Pillar)
            {
                return;
            }

            // FindAll returns a new list, so filtering leaves the construction's handler list
            // unchanged.
            List<UIConstructionInspectorButtonHandler> toggleHandlers = baseConstruction.InspectorButtonHandlers.FindAll(i => i.IsToggle);

            if (toggleHandlers.Count == 0)
            {
                return;
            }

            CollectionInstantiate.Update(_togglesContainer, toggleHandlers, (UITogglesInspectorWidgetElement view, UIConstructionInspectorButtonHandler model) => { view.Init(model); });

            base.Init(baseConstruction);
        }
    }
}
