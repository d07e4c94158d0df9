/*
 * A command that closes a window and completes once the window reports it has closed, then clears
 * the UIManager's current window. A window whose params disable closing is left open, and the
 * command completes at once.
 */
using Tokyo.Command;
using UnityEngine;

namespace CALLENEX.UI
{
    public class UICloseWindowCommand : BaseCommand
    {
        private readonly UIBaseWindow _window;
        private readonly UIManager _uiManager;

        public UICloseWindowCommand(UIBaseWindow window)
        {
            _uiManager = ServiceLocator.Current.Get<UIManager>();
            _window = window;
        }

        protected override void ExecInternal()
        {
            Debug.Log($"[CALLENEX] Close window: {_window.name}. IsDisabledClosing: {_window.WindowParams.IsDisabledClosing}. Location: {DataManager.GraphData.CurrentLocation.ID}");

            if (_window.WindowParams.IsDisabledClosing)
            {
                NotifyComplete();
                return;
            }

            // Subscribing before Close means a close event raised during the Close call is still
            // caught.
            _window.OnWindowClosed += OnWindowClosed;
            _window.Close();
        }

        private void OnWindowClosed(bool decision)
        {
            // The handler removes itself, so a later close of the same window cannot complete this
            // command again.
            _window.OnWindowClosed -= OnWindowClosed;
            _uiManager.SetCurrentWindow(null);

            NotifyComplete();
        }
    }
}
