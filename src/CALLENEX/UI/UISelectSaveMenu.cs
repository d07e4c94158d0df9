/*
 * Runs the save-slot window, filling each slot view with the preview at the same index and taking
 * its title term from the window parameters when they are the select-save type. Slot views call
 * back here to start a new game, load a save or delete one. Starting and loading both go through
 * SaveSlotClick first, which sets the current slot and closes the window before anything is
 * loaded. A new game either loads a randomly generated map through LoadFromSave or runs the intro
 * command.
 */
using I2.Loc;
using System.Collections.Generic;
using Tokyo;
using UnityEngine;

namespace CALLENEX.UI
{
    public class UISelectSaveMenu : UIBaseWindow
    {
        [SerializeField] private Localize _windowTitleLocalize = default;
        [SerializeField] private List<UISelectSaveSlot> _slots = new List<UISelectSaveSlot>();

        public override void Open(UIManager uiManager, UIBaseWindowParams windowParams, UIWindowEvents windowEvents)
        {
            // Reset on each open and set to true only in SaveSlotClick, so it is true only when
            // the window closes because a slot was picked.
            OnCloseWindowsDecision = false;
            List<SavePreviewData> savePreviewDataList = SaveManager.GetSavePreviewData();

            // Indexes both lists up to SAVE_SLOTS, so _slots and the preview list each need at
            // least that many entries.
            for (int i = 0; i < SaveManager.SAVE_SLOTS; i++)
            {
                _slots[i].Init(this, savePreviewDataList[i]);
            }

            if (windowParams is UISelectSaveWindowParams selectSaveWindowParams)
            {
                _windowTitleLocalize.Term = selectSaveWindowParams.WindowTitleTerm;
            }

            base.Open(uiManager, windowParams, windowEvents);
            OnWindowOpened?.Invoke();
        }

        public void OnNewSaveSlotClick(int saveSlot, bool isKeyEventsOnlyQuestMode, bool isGenerateRandomMap)
        {
            // The slot is set before loading or the intro starts, so both work with the chosen
            // slot.
            SaveSlotClick(saveSlot);
            if (isGenerateRandomMap)
            {
                LoadFromSaveParams loadFromSaveParams = new LoadFromSaveParams
                {
                    IsGenerateRandomMap = true,
                    IsOverwriteQuestMode = true,
                    IsKeyEventsOnlyQuestMode = isKeyEventsOnlyQuestMode
                };
                GameManager.Instance().LoadFromSave(loadFromSaveParams);
            }
            else
            {
                IntroCommand introCommand = new IntroCommand(ServiceLocator.Current.Get<CameraManager>(), _uiManager);
                introCommand.Execute();
            }
        }

        public void OnSelectSaveSlotClick(int saveSlot)
        {
            SaveSlotClick(saveSlot);
            GameManager.Instance().LoadFromSave(null);
        }

        private void SaveSlotClick(int saveSlot)
        {
            SaveManager.SetCurrentSaveSlot(saveSlot);
            OnCloseWindowsDecision = true;
            _uiManager.CloseCurrentWindow();
        }

        public void OnDeleteSaveSlotClick(UISelectSaveSlot uiSelectSaveSlot)
        {
            _uiManager.ShowAlert((isAccepted) => 
            {
                if (!isAccepted)
                {
                    return;
                }
                // Runs only after the alert is accepted; HasSave is cleared before the slot is
                // redrawn so UpdateState shows it as empty.
                uiSelectSaveSlot.SavePreview.HasSave = false;
                SaveManager.DeleteSaveSlot(uiSelectSaveSlot.SavePreview);
                uiSelectSaveSlot.UpdateState();
            });
        }
    }
}
