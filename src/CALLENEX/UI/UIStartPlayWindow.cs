/*
 * An agreements window opened with a show animation. OnWindowOpened fires when that animation
 * completes, and Close waits for the hide animation before running the base close. The play button
 * stores the data-sharing toggle's state as the window's close decision and then asks the UI
 * manager to close the agreements window.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CALLENEX.UI
{
    public class UIStartPlayWindow : UIBaseWindow
    {
        [SerializeField] private Button _playButton;
        [SerializeField] private Toggle _sharingDataToggle;
        [SerializeField] private UIAnimation _anim;
        
        public override void Open(UIManager uiManager, UIBaseWindowParams windowParams, UIWindowEvents windowEvents)
        {
            _anim.Hide(true);
            
            base.Open(uiManager, windowParams, windowEvents);
            
            _anim.Show(false, _ =>
            {
                OnWindowOpened?.Invoke(); 
            });
        }
        
        public override void Close() => _anim.Hide(false, _ => { base.Close(); });

        private void OnEnable()
        {
            // The listener is added on enable and cleared on disable, so repeated enables do not
            // stack click handlers.
            _playButton.onClick.AddListener(OnButtonClick);
        }
        
        private void OnDisable()
        {
            _playButton.onClick.RemoveAllListeners();
        }

        private void OnButtonClick()
        {
            // The decision is stored before the close request is made.
            OnCloseWindowsDecision = _sharingDataToggle.isOn;
            _uiManager.CloseWindow(WindowType.AgreementsWindow);
        }
    }    
}
