/*
 * Inspector window for one built construction, opened with UIInspectorWindowParams. Open resets
 * the animation and every widget and sets the title. It wires and shows the demolish button only
 * for non-gameplay constructions and initializes each widget with the construction. It then plays
 * the show animation and raises OnWindowOpened when that animation completes. Close plays the hide
 * animation first; only when it completes are the widgets notified, the demolish listeners removed
 * and the base close run.
 */
using System.Collections.Generic;
using I2.Loc;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace CALLENEX.UI
{
    public class UIInspector : UIBaseWindow
    {
        [SerializeField] private Localize _titleLocalize = default;
        [SerializeField] private Button _demolishButton = default;

        [Space]
        [SerializeField] private UIAnimation _anim = default;

        [Header("Widgets")]
        [SerializeField] private List<UIBaseInspectorWidget> _widgets = new List<UIBaseInspectorWidget>();

        private BaseConstruction _baseConstruction;

        public override void Open(UIManager uiManager, UIBaseWindowParams windowParams, UIWindowEvents windowEvents)
        {
            var inspectorWindowParams = windowParams as UIInspectorWindowParams;
            _baseConstruction = inspectorWindowParams.BaseConstruction;

            _anim.Hide(true);
            HideAllWidgets();
            _titleLocalize.Term = _baseConstruction.Config.LocTerm();

            if (!_baseConstruction.Config.IsGameplayNode)
            {
                // The listener added on each Open is removed in OnCloseComplete, so listeners do
                // not pile up over repeated openings.
                _demolishButton.onClick.AddListener(() => OnDemolishClick(inspectorWindowParams.BaseConstruction));
            }
            _demolishButton.gameObject.SetActive(!_baseConstruction.Config.IsGameplayNode);

            foreach (var widget in _widgets)
            {
                widget.Init(inspectorWindowParams.BaseConstruction);
            }

            base.Open(uiManager, windowParams, windowEvents);

            // OnWindowOpened fires after the show animation completes, not when base.Open returns.
            _anim.Show(false, showComplete: _ => { OnWindowOpened?.Invoke(); });
        }

        public override void Close()
        {
            _anim.Hide(false, hideComplete: _ =>
            {
                OnCloseComplete();
                base.Close();
            });
        }

        private void OnCloseComplete()
        {
            OnInspectorCloseAllWidgets();
            _demolishButton.onClick.RemoveAllListeners();
        }

        private void HideAllWidgets()
        {
            foreach (var widget in _widgets)
            {
                widget.HideWidget();
            }
        }

        private void OnInspectorCloseAllWidgets()
        {
            foreach (var widget in _widgets)
            {
                widget.OnInspectorClose();
            }
        }

        private void OnDemolishClick(BaseConstruction construction)
        {
            construction.Demolish();
            // The window closes itself once the construction is demolished.
            _uiManager.CloseWindow(WindowType.Inspector);
        }
    }
}
