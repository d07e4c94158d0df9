/*
 * Central UI service that maps window and panel types to scene objects and runs window transitions
 * through a command queue, one window at a time. Opening a window may first queue a close of the
 * current one, and windows that need a pause set the game speed to pause when opened and restore
 * the previous speed when closed. The current window is tracked only through SetCurrentWindow. The
 * class also handles the loading and logo screens, UI scale, the version label and external links.
 */
using System.Collections.Generic;
using System.Linq;
using CALLENEX.Data;
using CALLENEX.Quests;
using CALLENEX.UI;
using TMPro;
using Tokyo.Command;
using Tokyo.Math;
using UnityEngine;
using UnityEngine.UI;

public class UIManager : MonoBehaviour, IMPTService
{
    [SerializeField] private GameRuntime _gameRuntime;
    [Space]
    [SerializeField] private CanvasGroup _masterCanvasGroup;
    [SerializeField] private CanvasScaler _canvasScaler;
    /// <summary>
    /// SetUIScale blends between these two reference resolutions.
    /// </summary>
    [SerializeField] private Vector2 _minRefResolution;
    [SerializeField] private Vector2 _maxRefResolution;
    [SerializeField] private UIAlert _alert;
    [SerializeField] private UIEndGameMessage _endGameMessage;
    [Space]
    [SerializeField] private List<WindowEntity> _windows = new List<WindowEntity>();
    [SerializeField] private List<PanelEntity> _panels = new List<PanelEntity>();
    [Space]
    [SerializeField] private GameObject _loadingScreen;
    [SerializeField] private GameObject _publisherLogoScreen;
    [SerializeField] private GameObject _developerLogoScreen;
    [Space]
    [SerializeField] private TextMeshProUGUI _versionText;

    [System.Serializable]
    public class WindowEntity
    {
        public WindowType   WindowType;
        public UIBaseWindow Window;
    }

    [System.Serializable]
    public class PanelEntity
    {
        public PanelType   PanelType;
        public UIBasePanel Panel;
    }

    /// <summary>
    /// Holds the pending open and close commands; a non-empty list means a transition is still
    /// running.
    /// </summary>
    private readonly QueueCommand _openCloseQueue = new QueueCommand();

    private               UIBaseWindow _currentWindow;
    public                bool         HasOpenedWindow  => _currentWindow != null;

    public void Init()
    {
        SetVersion();
        InitPanels();
        ShowEndGameMessage(false);
    }

    /// <summary>
    /// The current window is closed before windows and panels are disposed, so the close command
    /// can still run on a live window.
    /// </summary>
    public void Dispose()
    {
        CloseCurrentWindow();
        DisposeWindows();
        DisposePanels();
    }

    private void SetVersion()
    {
        // When available content is set, its prefix and an underscore go before the version, for
        // example "prefix_v1.0".
        var testingPrefix = DataManager.DataStorage.AvailableContent != null ? DataManager.DataStorage.AvailableContent.ShowedPrefix + "_" : "";
        _versionText.text = testingPrefix + $"v{Application.version}";
    }

    public void OpenWindow(WindowType windowType, UIBaseWindowParams windowParams = null, UIWindowEvents windowEvents = null)
    {
        // While the current window forbids closing, every open request is ignored.
        if (_currentWindow != null && _currentWindow.WindowParams.IsDisabledClosing)
            return;

        var window = GetWindowByType(windowType);

        var commandsList = _openCloseQueue.GetCommandsList();
        if (windowParams == null)
            windowParams = new UIBaseWindowParams();

        // The pause is applied only where the open request is taken, so a request that closes
        // the current window again or is dropped leaves the speed alone.
        // An empty queue means no transition is running, so the request is executed at once.
        if (commandsList.Count == 0)
        {
            if (_currentWindow == null)
            {
                _openCloseQueue.Add(new UIOpenWindowCommand(window, windowParams, windowEvents));
            }
            else if (_currentWindow == window && windowType != WindowType.Inspector)
            {
                // Closed as CloseWindow does, which gives back the speed the window paused.
                CloseWindow(window);
                return;
            }
            else
            {
                _openCloseQueue.Add(new UICloseWindowCommand(_currentWindow));
                _openCloseQueue.Add(new UIOpenWindowCommand(window, windowParams, windowEvents));
            }
            if (windowParams.IsGameNeedPause)
                _gameRuntime.SetGameSpeed(DataManager.GameSpeedStatuses.Pause);
            _openCloseQueue.Execute();
        }
        else if(!commandsList.Any(i => i is UIOpenWindowCommand))
        {
            if (windowParams.IsGameNeedPause)
                _gameRuntime.SetGameSpeed(DataManager.GameSpeedStatuses.Pause);
            _openCloseQueue.Add(new UIOpenWindowCommand(window, windowParams, windowEvents));
        }
    }

    public void CloseWindow(WindowType windowType)
    {
        var window = GetWindowByType(windowType);
        CloseWindow(window);
    }
    
    public void CloseCurrentWindow()
    {
        // Panels are minimized even when no window is open.
        if(HasOpenedWindow)
            CloseWindow(_currentWindow);
        foreach (PanelEntity panel in _panels)
        {
            panel.Panel.Minimize();
        }
    }

    private void CloseWindow(UIBaseWindow window)
    {
        if (window == null)
            return;

        // A window that forbids closing stays open and keeps the game paused.
        if (window.WindowParams.IsDisabledClosing)
            return;

        // The speed is restored before the close is queued, so it comes back even if the close
        // command is later cut short.
        if (window.WindowParams.IsGameNeedPause)
            _gameRuntime.SetGameSpeed(_gameRuntime.PreviousGameSpeed);

        // A running transition is stopped, so the close doesn't wait behind it.
        if (_openCloseQueue.GetCommandsList().Count > 0)
            _openCloseQueue.TerminateCommand();
        
        _openCloseQueue.Add(new UICloseWindowCommand(window));
        _openCloseQueue.Execute();
    }

    public void SetCurrentWindow(UIBaseWindow window)
    {
        _currentWindow = window;
    }

    private void DisposeWindows()
    {
        foreach (var win in _windows)
        {
            win.Window.Dispose();
        }
    }

    private void InitPanels()
    {
        foreach (var panel in _panels)
        {
            panel.Panel.Init();
        }
    }

    private void DisposePanels()
    {
        foreach (var panel in _panels)
        {
            panel.Panel.Dispose();
        }
    }

    public void ShowPanels()
    {
        foreach (var panel in _panels)
        {
            panel.Panel.Show();
        }
    }

    public void HidePanels()
    {
        foreach (var panel in _panels)
        {
            panel.Panel.Hide();
        }
    }

    public bool IsOpenedWindow(WindowType windowType)
    {
        if (!HasOpenedWindow)
            return false;

        // This compares window objects, so two types mapped to the same window both count as open.
        return _currentWindow == GetWindowByType(windowType);
    }
        
    public UIBaseWindow GetWindowByType(WindowType windowType)
    {
        // The first entry with the type wins; a missing type is logged and gives null.
        var win = _windows.FirstOrDefault(i => i.WindowType == windowType);

        if (win == null)
            Debug.LogError($"Invalid window type: {windowType}");

        return win == null ? null : win.Window;
    }
        
    public UIBasePanel GetPanelByType(PanelType panelType)
    {
        var panel = _panels.FirstOrDefault(i => i.PanelType == panelType);

        if (panel == null)
            Debug.LogError($"Invalid panel type: {panelType}");

        return panel == null ? null : panel.Panel;
    }

    /// <summary>
    /// The cast uses "as", so a window of another class gives null rather than an exception.
    /// </summary>
    public T GetWindowByType<T>(WindowType windowType) where T : class
    {
        return GetWindowByType(windowType) as T;
    }
        
    public T GetPanelByType<T>(PanelType panelType) where T : class
    {
        return GetPanelByType(panelType) as T;
    }

    /// <summary>
    /// True only while an open window asked for the game to pause.
    /// </summary>
    public bool HasOpenedPausedWindow => _currentWindow != null && _currentWindow.WindowParams.IsGameNeedPause;

    public void ShowAllUI(bool isShow)
    {
        // Only the alpha changes, so the hidden UI keeps its layout.
        _masterCanvasGroup.alpha = isShow ? 1 : 0;
    }

    public void ShowEndGameMessage(bool isShow, EndGameMessageStepData config = null)
    {
        _endGameMessage.gameObject.SetActive(isShow);
        // The text is set only when the message is shown with a config; hiding it leaves the last
        // text in place.
        if (isShow && config != null)
            _endGameMessage.SetText(config);
    }

    public void ShowLoadingScreen(bool isShow)
    {
        _loadingScreen.SetActive(isShow);
    }
    
    public void ShowPublisherLogoScreen(bool isShow)
    {
        _publisherLogoScreen.SetActive(isShow);
    }
    
    public void ShowDeveloperLogoScreen(bool isShow)
    {
        _developerLogoScreen.SetActive(isShow);
    }
    public void OpenResearchWindow()
    {
        // Research is opened through the function buttons panel, not through OpenWindow.
        GetPanelByType<FunctionButtonsPanel>(PanelType.FunctionButtonsPanel).OpenResearchWindow();
    }
    
    public void OpenBuildWindow()
    {
        OpenWindow(WindowType.BuildMenu);
    }
    
    public void OpenPauseMenu()
    {
        // The pause menu is the only window opened here with a pause request.
        OpenWindow(WindowType.PauseMenu, new() { IsGameNeedPause = true });
    }

    public void ShowAlert(System.Action<bool> isAccept)
    {
        _alert.Show(isAccept);
    }
    
    public void SetUIScale(float percent)
    {
        // The arguments map 50 percent to t=0, which gives the largest reference resolution and so
        // the smallest UI, and 100 percent to t=1, which gives the smallest reference resolution
        // and the largest UI; Vector2.Lerp clamps t to 0..1.
        var t = TokyoMath.Remap(percent, 50f, 100f, 0f, 1f);
        _canvasScaler.referenceResolution = Vector2.Lerp(_maxRefResolution, _minRefResolution, t);
    }

    public void OpenDiscord()
    {
        var qm = ServiceLocator.Current.Get<QuestManager>();
        
        // The quest event is sent before the link opens, so the click counts even if the browser
        // doesn't open.
        qm.SendEvent(QuestEventType.UI, DataManager.QuestUIEventTypes.ClickToDiscordIcon);
        Application.OpenURL("https://discord.gg/exampleinvite");
    }
    
    public void OpenTwitter()
    {
        Application.OpenURL("https://twitter.com/examplestudio");
    }
    
    public void OpenStore()
    {
        var qm = ServiceLocator.Current.Get<QuestManager>();
        
        qm.SendEvent(QuestEventType.UI, DataManager.QuestUIEventTypes.ClickToSteamIcon);
        Application.OpenURL("https://www.gog.com/game/masterplan_tycoon");
    }
}
