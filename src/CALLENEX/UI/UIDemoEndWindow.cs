/*
 * The demo end screen. Opening it marks closing as disabled and fills the localized VALUE
 * parameter with a game name before the base opens the window. Only the close handler clears that
 * flag, and it does so before asking the UI manager to close this window.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace CALLENEX.UI
{
    public class UIDemoEndWindow : UIBaseWindow
    {
        [SerializeField] private Button _quitButton;
        
        [Space]
        [SerializeField] private Image _storePreviewIconImage;
        [SerializeField] private Sprite _steamPreviewIconSprite;
        [SerializeField] private Sprite _gogPreviewIconSprite;
        
        [Space]
        [SerializeField] private LocalizationParamsManager _localizationParamsManager;
        
        public override void Open(UIManager uiManager, UIBaseWindowParams windowParams, UIWindowEvents windowEvents)
        {
            // This is set on the incoming params before base.Open receives them, so the flag is
            // already in place when the window opens.
            windowParams.IsDisabledClosing = true;
            
            AvailableContentData availableContentData = DataManager.DataStorage.AvailableContent;
            // Without AvailableContent, the product name from Unity's player settings is used;
            // otherwise the configured demo-end game name is used.
            string gameName = availableContentData == null ? Application.productName : availableContentData.ShownDemoEndGameName;
            _localizationParamsManager.SetParameterValue("VALUE", gameName);
            
            base.Open(uiManager, windowParams, windowEvents);
            OnWindowOpened?.Invoke();
        }
        
        public void OnCloseClick()
        {
            // Closing is re-enabled before the close request is made.
            WindowParams.IsDisabledClosing = false;
            _uiManager.CloseWindow(WindowType.DemoEndWindow);
        }
    }
}
