/*
 * Wraps optional actions that a window forwards its open and close events to; the constructor
 * takes only the close action, which receives the window's decision flag.
 */
using System;

namespace CALLENEX.UI
{
    public class UIWindowEvents
    {
        private readonly Action _onWindowOpened;
        private readonly Action<bool> _onWindowClosed;

        public void OnWindowOpened()
        {
            _onWindowOpened?.Invoke();
        }
        
        public void OnWindowClosed(bool decision)
        {
            _onWindowClosed?.Invoke(decision);
        }
        
        public UIWindowEvents(Action<bool> onWindowClosed = null)
        {
            _onWindowClosed = onWindowClosed;
        }
    }
}
