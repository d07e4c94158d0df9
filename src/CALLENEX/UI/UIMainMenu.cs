/*
 * The main menu window. Opening it checks for an existing save, which decides whether
 * save-dependent objects are shown and which term the slot button uses. It then puts the animation
 * into its hidden state and opens through the base. It raises OnWindowOpened only when the show
 * animation reports back. Closing plays the hide animation and runs the base close in its
 * callback. The store button only opens the store. Each other button clears IsDisabledClosing
 * before it resumes, quits, or opens another window.
 */
using System.Collections.Generic;
using I2.Loc;
using Tokyo;
using UnityEngine;
using UnityEngine.UI;

namespace CALLENEX.UI
{
    public class UIMainMenu : UIBaseWindow
    {   
        [SerializeField] private UIAnimation _anim;
        
        [Space]
        [SerializeField] private Localize _selectSaveSlotLocalization;
        
        [Space]
        [SerializeField] private Image _storeIconImage;
        [SerializeField] private GameObject _socialButtonsPanel;
        [SerializeField] private GameObject _buyFullGameButton;
        
        [Space]
        [SerializeField] private List<GameObject> _mainHideWithoutSaveObjects = new();

        private string _selectSaveSlotLocTerm;

        public override void Open(UIManager uiManager, UIBaseWindowParams windowParams, UIWindowEvents windowEvents)
        {
            bool isSaveExist = SaveManager.IsSaveExist();
            
            foreach (GameObject mainHideWithoutSaveObject in _mainHideWithoutSaveObjects)
            {
                mainHideWithoutSaveObject.SetActive(isSaveExist);
            }
            
            // The chosen term is kept in a field because OnClickSelectSlot passes it on as the
            // save window's title term.
            _selectSaveSlotLocTerm = isSaveExist ? "Terms/term.ui.mainmenu.selectslot" : "Terms/term.ui.mainmenu.newgame";
            _selectSaveSlotLocalization.Term = _selectSaveSlotLocTerm;

            _anim.Hide(true);
            
            base.Open(uiManager, windowParams, windowEvents);
            
            // This is set after base.Open, through WindowParams rather than the argument; every
            // button except the store button clears it again.
            WindowParams.IsDisabledClosing = true;
            _anim.Show(false, _ =>
            {
                OnWindowOpened?.Invoke(); 
            });

            SetupCustomView();
        }

        private void SetupCustomView()
        {
            _storeIconImage.sprite = DataManager.GetCurrentStoreIconSprite();
            
            AvailableContentData availableContentData = DataManager.DataStorage.AvailableContent;

            // The buy button appears only when AvailableContent exists. Without AvailableContent,
            // the social panel is always shown; with it, the panel follows IsHideSocialIcons.
            _buyFullGameButton.SetActive(availableContentData != null);
            
            if (availableContentData == null)
            {
                _socialButtonsPanel.SetActive(true);
                return;
            }
            
            _socialButtonsPanel.SetActive(!availableContentData.IsHideSocialIcons);
        }
        
        /// <summary>
        /// base.Close runs only inside the hide animation's callback, so the window stays up until
        /// the animation reports back.
        /// </summary>
        public override void Close() => _anim.Hide(false, _ => { base.Close(); });
        
        public void OnClickResumeGame()
        {
            WindowParams.IsDisabledClosing = false;
            
            // The menu window is closed before LoadFromSave is called.
            _uiManager.CloseCurrentWindow();
            GameManager.Instance().LoadFromSave();
        }

        public void OnClickSelectSlot()
        {
            WindowParams.IsDisabledClosing = false;
            _uiManager.OpenWindow(WindowType.SelectSaveMenu, new UISelectSaveWindowParams(_selectSaveSlotLocTerm), new(OnCloseAnotherWindowsCallback));
        }

        public void OnClickOpenSettingsWindow()
        {
            WindowParams.IsDisabledClosing = false;
            _uiManager.OpenWindow(WindowType.SettingsMenu, null, new(OnCloseAnotherWindowsCallback));
        }

        public void OnClickOpenCreditsWindow()
        {
            WindowParams.IsDisabledClosing = false;
            _uiManager.OpenWindow(WindowType.CreditsWindow, null, new(OnCloseAnotherWindowsCallback));
        }

        /// <summary>
        /// This is passed through UIWindowEvents to the windows opened from here. A true argument
        /// leaves the main menu closed, and false reopens it.
        /// </summary>
        private void OnCloseAnotherWindowsCallback(bool isForbidOpenPrevWindow)
        {
            if (isForbidOpenPrevWindow)
            {
                return;
            }

            _uiManager.OpenWindow(WindowType.MainMenu);
        }

        public void OnClickExitToDesktop()
        {
            WindowParams.IsDisabledClosing = false;
            GameManager.Instance().Quit();
        }

        public void OnClickBuyFullGame()
        {
            _uiManager.OpenStore();
        }
    }    
}
