/*
 * One save slot in the save selection menu. Init fetches the QuestManager from the service
 * locator, stores the preview and the owning menu, refreshes the view, and then hooks two tab
 * selectors for game mode and map generation. An empty slot starts a new game from the tabs
 * currently picked. A filled slot shows its percentage progress and the mode and map kind it was
 * saved with. The click handlers forward the slot number, or this component for deletion, to
 * UISelectSaveMenu.
 */
using I2.Loc;
using CALLENEX.Data;
using CALLENEX.Quests;
using TMPro;
using UnityEngine;

namespace CALLENEX.UI
{
    public class UISelectSaveSlot : MonoBehaviour
    {
        [SerializeField] private GameObject _emptySlotContainer;
        [SerializeField] private GameObject _inProgressSlotContainer;
        [Space]
        [SerializeField] private TextMeshProUGUI _inProgressProgressText;
        [SerializeField] private UISelectSaveSlotModeSelector _gameModeSelector;
        [SerializeField] private UISelectSaveSlotModeSelector _mapGenerationSelector;
        [SerializeField] private Localize _saveGameModeLocalize;
        [SerializeField] private Localize _saveMapGenerationLocalize;
        [SerializeField] private Localize _gameModeDescriptionLocalize;
        [SerializeField] private Localize _mapGenerationDescriptionLocalize;
        [Space]
        [SerializeField] private UITermDesc _normalGameMode;
        [SerializeField] private UITermDesc _hardGameMode;
        [Space]
        [SerializeField] private UITermDesc _mapGenerationClassicMode;
        [SerializeField] private UITermDesc _mapGenerationRandomMode;

        public SavePreviewData SavePreview { get; private set; }
        private BaseDataSO _selectedGameMode;
        private BaseDataSO _selectedMapGeneration;
        private UISelectSaveMenu _selectSaveMenu;
        private QuestManager _questManager;

        public void Init(UISelectSaveMenu selectSaveMenu, SavePreviewData savePreviewData)
        {
            // This is fetched before UpdateState, which needs it to compute progress.
            _questManager = ServiceLocator.Current.Get<QuestManager>();

            SavePreview = savePreviewData;
            _selectSaveMenu = selectSaveMenu;
            
            UpdateState();
            
            // The selected mode fields are set only when a selector reports a tab through these
            // callbacks.
            _gameModeSelector.Init(OnGameModeChanged);
            _mapGenerationSelector.Init(OnMapGenerationChanged);
        }

        public void UpdateState()
        {
            bool hasSave = SavePreview.HasSave;
            _emptySlotContainer.SetActive(!hasSave);
            _inProgressSlotContainer.SetActive(hasSave);

            if (hasSave)
            {
                // The result is scaled to a percentage and truncated by the int cast; for example,
                // 0.456 becomes 45.6 and is shown as "45%".
                float progress = _questManager.GetProgress(SavePreview.QuestsSaveSchema) * 100;
                _inProgressProgressText.text = $"{(int)(progress)}%";
                _saveGameModeLocalize.Term = SavePreview.QuestsSaveSchema.IsKeyEventsOnlyQuestMode ? _hardGameMode.LocTerm() : _normalGameMode.LocTerm();
                // A MapSeed of zero or more is shown as random generation, and a negative seed as
                // classic.
                _saveMapGenerationLocalize.Term = SavePreview.MapSeed >= 0 ? _mapGenerationRandomMode.LocTerm() : _mapGenerationClassicMode.LocTerm();
            }
        }
        
        private void OnGameModeChanged(BaseDataSO gameMode)
        {
            _selectedGameMode = gameMode;
            // Options reaching this callback must be UITermDesc, or the cast throws
            // InvalidCastException.
            _gameModeDescriptionLocalize.Term = ((UITermDesc)gameMode).DescLocTerm();
        }

        private void OnMapGenerationChanged(BaseDataSO mapGeneration)
        {
            _selectedMapGeneration = mapGeneration;
            _mapGenerationDescriptionLocalize.Term = ((UITermDesc)mapGeneration).DescLocTerm();
        }

        public void OnNewSaveSlotClick()
        {
            // Hard mode and random map are decided by reference equality with the serialized
            // assets. If no tab was ever reported, both selections are null and both flags are
            // false. The quest mode is set on QuestManager before the menu is told.
            _questManager.SetQuestMode(_selectedGameMode == _hardGameMode);
            _selectSaveMenu.OnNewSaveSlotClick(SavePreview.Slot, _selectedGameMode == _hardGameMode, _selectedMapGeneration == _mapGenerationRandomMode);
        }

        public void OnSelectSaveSlotClick()
        {
            _selectSaveMenu.OnSelectSaveSlotClick(SavePreview.Slot);
        }
        
        public void OnDeleteSaveSlotClick()
        {
            _selectSaveMenu.OnDeleteSaveSlotClick(this);
        }
    }
}
