/*
 * Base for windows opened through a UI manager. Open stores the manager, the params and an
 * optional event relay, adds the relay's handlers to the window's own delegates, activates the
 * GameObject and, when the params ask for a global lock, locks graph changes. Close undoes these
 * steps in turn and hands the protected decision flag to the close listeners.
 */
using System;
using UnityEngine;

namespace CALLENEX.UI
{
    public class UIBaseWindow : MonoBehaviour
    {
        protected UIManager _uiManager;

        public UIBaseWindowParams WindowParams { get; protected set; }
        
        public Action OnWindowOpened;
        public Action<bool> OnWindowClosed;
        
        private UIWindowEvents _windowEvents;
        /// <summary>
        /// Passed to OnWindowClosed listeners by Close; it stays false unless a subclass sets it.
        /// </summary>
        protected bool OnCloseWindowsDecision;

        public virtual void Open(UIManager uiManager, UIBaseWindowParams windowParams, UIWindowEvents windowEvents)
        {
            _uiManager = uiManager;
            WindowParams = windowParams;
            _windowEvents = windowEvents;
            
            SubscribeToWindowEvents();
            gameObject.SetActive(true);
            if (WindowParams.isGlobalLock)
            {
                GraphManager.LockChanges(true);
            }
        }

        public virtual void Close()
        {
            gameObject.SetActive(false);
            // Releases the lock taken in Open; Open must run first, because WindowParams is read
            // here.
            if (WindowParams.isGlobalLock)
            {
                GraphManager.LockChanges(false);
            }
            // Raised before unsubscribing so that the relay's close handler still receives this
            // decision.
            OnWindowClosed?.Invoke(OnCloseWindowsDecision);
            UnsubscribeToWindowEvents();
        }
        
        /// <summary>
        /// Only detaches the relay; it neither deactivates the window nor releases the graph lock.
        /// </summary>
        public virtual void Dispose()
        {
            UnsubscribeToWindowEvents();
        }


        private void SubscribeToWindowEvents()
        {
            if (_windowEvents == null)
            {
                return;
            }
            
            OnWindowOpened += _windowEvents.OnWindowOpened;
            OnWindowClosed += _windowEvents.OnWindowClosed;
        }
        
        /// <summary>
        /// Removing delegates that are not attached has no effect, so running this after Close has
        /// already unsubscribed changes nothing.
        /// </summary>
        private void UnsubscribeToWindowEvents()
        {
            if (_windowEvents == null)
            {
                return;
            }
            
            OnWindowOpened -= _windowEvents.OnWindowOpened;
            OnWindowClosed -= _windowEvents.OnWindowClosed;
        }
    }
}
