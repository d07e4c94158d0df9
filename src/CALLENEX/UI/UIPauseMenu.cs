/*
 * The pause menu window. Resume closes it, quick save saves and then closes, and quick load closes
 * and then loads. Both exits save before leaving. Settings opens with IsGameNeedPause set and a
 * callback that reopens this menu, also paused.
 */
namespace CALLENEX.UI
{
    public class UIPauseMenu : UIBaseWindow
    {
        public override void Open(UIManager uiManager, UIBaseWindowParams windowParams, UIWindowEvents windowEvents)
        {
            base.Open(uiManager, windowParams, windowEvents);
            OnWindowOpened?.Invoke();
        }
        
        public void OnClickResumeGame()
        {
            _uiManager.CloseCurrentWindow();
        }
        
        public void OnClickQuickSaveGame()
        {
            SaveManager.Save();
            _uiManager.CloseCurrentWindow();
        }
        
        public void OnClickQuickLoadGame()
        {
            _uiManager.CloseCurrentWindow();
            GameManager.Instance().LoadFromSave();
        }

        public void OnClickOpenSettingsWindow()
        {
            WindowParams.IsDisabledClosing = false;
            _uiManager.OpenWindow(WindowType.SettingsMenu, new() { IsGameNeedPause = true}, new(OpenPauseMenu));
        }
        
        /// <summary>
        /// The decision argument is ignored, so the pause menu reopens whatever the settings window
        /// reports.
        /// </summary>
        private void OpenPauseMenu(bool decision) => _uiManager.OpenWindow(WindowType.PauseMenu, new() {IsGameNeedPause = true});
        
        public void OnClickExitToMainMenu()
        {
            // The save happens before the window closes and the main menu loads.
            SaveManager.Save();
            _uiManager.CloseCurrentWindow();
            GameManager.Instance().LoadToMainMenu();
        }
        
        public void OnClickExitToDesktop()
        {
            SaveManager.Save();
            GameManager.Instance().Quit();
        }
    }
}
