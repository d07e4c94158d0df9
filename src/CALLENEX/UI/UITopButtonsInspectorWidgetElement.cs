/*
 * Binds one non-toggle handler to a button by setting its term and adding its click method as a
 * listener, and ignores toggle handlers.
 */
using UnityEngine;

namespace CALLENEX.UI
{
    public class UITopButtonsInspectorWidgetElement : MonoBehaviour
    {
        [SerializeField] private UIButton _button = default;

        public void Init(UIConstructionInspectorButtonHandler objectToggleHandler)
        {
            if (objectToggleHandler.IsToggle)
            {
                return;
            }

            _button.SetTerm(objectToggleHandler.Term);
            _button.onClick.AddListener(objectToggleHandler.OnInspectorButtonClick);
        }

        private void OnDisable()
        {
            // Removing every listener on disable keeps a later Init from stacking listeners that
            // would fire one click several times.
            _button.onClick.RemoveAllListeners();
        }
    }
}
