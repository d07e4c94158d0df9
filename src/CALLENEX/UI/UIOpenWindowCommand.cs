/*
 * A command that opens a window with its params and events, plays the window-open sound and marks
 * the window as the UIManager's current one. It completes only when the window raises
 * OnWindowOpened.
 */
using Tokyo.Command;
using UnityEngine;

namespace CALLENEX.UI
{
    public class UIOpenWindowCommand : BaseCommand
    {
        private readonly UIBaseWindow _window;
        private readonly UIBaseWindowParams _windowParams;
        private readonly UIWindowEvents _windowEvents;
        private readonly UIManager _uiManager;

        public UIOpenWindowCommand(UIBaseWindow window, UIBaseWindowParams windowParams, UIWindowEvents windowEvents)
        {
            _uiManager = ServiceLocator.Current.Get<UIManager>();
            _window = window;
            _windowParams = windowParams;
            _windowEvents = windowEvents;
        }

        protected override void ExecInternal()
        {
            // Subscribing before Open means an open event raised during the Open call is still
            // caught.
            _window.OnWindowOpened += OnWindowOpened;

            Debug.Log($"[CALLENEX] Open window: {_window.name}. Location: {DataManager.GraphData.CurrentLocation.ID}");

            _window.Open(_uiManager, _windowParams, _windowEvents);

            var audio = DataManager.DataStorage.AudioBridge;
            audio.Play(audio.UI_WindowOpen);

            // The current window is set right after Open is called, whether or not the open event
            // has fired yet.
            _uiManager.SetCurrentWindow(_window);
        }

        private void OnWindowOpened()
        {
            // The handler removes itself so this command completes only once.
            _window.OnWindowOpened -= OnWindowOpened;
            NotifyComplete();
        }
    }
}
