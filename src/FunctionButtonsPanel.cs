/*
 * Runs a HUD panel with a research button that is enabled only when the unlock quest is complete
 * and at least one research is available. A notification marker shows when available researches
 * are unviewed. Two demo buttons appear only for one content build. Init subscribes to the
 * research manager and, while the quest is still pending, to the quest's completion event; Dispose
 * removes both handlers. Show refreshes the button and marker before the base show. Opening the
 * research window passes the marker refresh as the window's callback.
 */
using System.Linq;
using CALLENEX.Data;
using CALLENEX.Quests;
using CALLENEX.Research;
using CALLENEX.UI;
using UnityEngine;
using UnityEngine.UI;

public class FunctionButtonsPanel : UIBasePanel
{
    #region PROTECTED_PROPERTIES
    [SerializeField] private DataStorage _dataStorage;
    
    #region Research Button
    [Header("Research Button")]
    [SerializeField] private Button _researchButton;
    [SerializeField] private Image _researchButtonImage;
    /// <summary>
    /// This quest gates the research button, the click handler and the notification marker.
    /// </summary>
    [SerializeField] private QuestDataSO _unlockResearchQuest;
    [SerializeField] private GameObject _notificationObject;

    #endregion
    #region Demo ButtonsPanel
    [Space]
    [SerializeField] private GameObject _discordButton;
    [SerializeField] private GameObject _storeButton;
    [SerializeField] private Image _storeIcon;
    #endregion
    
    private ResearchManager _researchManager;
    #endregion
    
    #region PUBLIC_METHODS

    public override void Init()
    {
        // Dispose reads this reference, so Init must run before Dispose.
        _researchManager = ServiceLocator.Current.Get<ResearchManager>();
        _researchManager.OnResearchUnlocked += OnResearchUnlocked;

        // An already complete quest needs no handler, because SetResearchButtonStatus reads
        // IsComplete directly on each Show.
        if(!_unlockResearchQuest.IsComplete)
        {
            _unlockResearchQuest.OnQuestComplete += OnUnlockQuestComplete;
        }

        HandleDemoButtonsAvailable();
    }

    private void HandleDemoButtonsAvailable()
    {
        // The demo buttons are hidden when AvailableContent is null, when its ID is not "pc_demo",
        // or when social icons are flagged hidden.
        var demoPanelsAvailable = _dataStorage.AvailableContent != null 
                                  && _dataStorage.AvailableContent.ID == "pc_demo"
                                  && !_dataStorage.AvailableContent.IsHideSocialIcons;
        _discordButton.SetActive(demoPanelsAvailable);
        _storeButton.SetActive(demoPanelsAvailable);

        if (demoPanelsAvailable)
        {
            // The store icon is fetched only when the buttons will be visible.
            _storeIcon.sprite = DataManager.GetCurrentStoreIconSprite();
        }
    }

    public override void Show()
    {
        SetResearchButtonStatus();
        HandleViewedResearchesNotification(false);
        base.Show();
    }

    public override void Dispose()
    {
        _unlockResearchQuest.OnQuestComplete -= OnUnlockQuestComplete;
        _researchManager.OnResearchUnlocked -= OnResearchUnlocked;
    }

    #endregion
    
    #region PRIVATE_METHODS
    
    private void OnUnlockQuestComplete(QuestDataSO questData)
    {
        SetResearchButtonStatus();
    }

    private void OnResearchUnlocked(ResearchConfigSO research)
    {
        HandleViewedResearchesNotification(false);
    }
    
    /// <summary>
    /// The bool parameter is unused; the method takes one so it can be handed to UIWindowEvents in
    /// OpenResearchWindow.
    /// </summary>
    private void HandleViewedResearchesNotification(bool decision)
    {
        var hasUnviewedResearches = DataManager.GetAvailableResearches().Any(i => !i.IsViewed);
        // The marker needs both an available research with IsViewed false and a completed unlock
        // quest.
        _notificationObject.SetActive(hasUnviewedResearches && _unlockResearchQuest.IsComplete);
    }

    private void SetResearchButtonStatus()
    {
        var isAvailableResearchesExist = DataManager.GetAvailableResearches().Count > 0;

        // Both conditions are required; when either fails, the button is made non-interactable and
        // its image takes the disabled colour.
        var isResearchAvailable = isAvailableResearchesExist && _unlockResearchQuest.IsComplete;

        _researchButton.interactable = isResearchAvailable;
        _researchButtonImage.color = isResearchAvailable ? ColorHelper.DarkMainUIColor : ColorHelper.DisabledHudUIColor;
    }

    #endregion
    
    #region UNITY_METHODS

    public void OpenResearchWindow()
    {
        // This repeats the enable condition at click time; if either check fails, the click does
        // nothing.
        if (DataManager.GetAvailableResearches().Count == 0 || !_unlockResearchQuest.IsComplete)
        {
            return;
        }

        // The marker refresh is given as the window callback, so unviewed status is recomputed
        // when the research window invokes it.
        ServiceLocator.Current.Get<UIManager>().OpenWindow(WindowType.ResearchMenu, null,new UIWindowEvents(HandleViewedResearchesNotification));
    }

    #endregion
}
