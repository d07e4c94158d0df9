/*
 * Boots the game and runs every scene transition as a queued command sequence. Init sets global
 * Json.NET defaults, registers managers and a save migration with the service locator, then queues
 * the first load: logo, data load, game scene load, graph init from the first-load default save,
 * then the main menu. LoadFromSave and LoadToMainMenu both dispose the graph, reload the game
 * scene via the _root scene and rebuild the graph. They differ in save source, camera target,
 * graph lock and panel visibility. Each queue starts by blocking input.
 */
using System;
using UnityEngine;
using CALLENEX.Input;
using CALLENEX.Data;
using CALLENEX.Audio;
using Tokyo;
using Tokyo.Fader;
using Tokyo.Command;
using Newtonsoft.Json;
using CALLENEX.Services;
using CALLENEX;
using Backtrace.Unity.Model;

public class GameManager : MBSingletonDD<GameManager>
{
	[SerializeField] private SDKManager _sdkManager;
	[SerializeField] private CameraManager _cameraManager;
	[SerializeField] private InputManager _inputManager;
	[SerializeField] private UIManager _uiManager;
	[SerializeField] private AudioManager _audioManager;
	[SerializeField] private SettingsManager _settingsManager;
	[SerializeField] private LocalizationManager _localizationManager;
	[Space]
	[SerializeField] private DataStorage _dataStorage;
	[SerializeField] private GraphData _graphData;
	[Space]
	[SerializeField] private BacktraceConfiguration _backtraceConfig;
	
	/// <summary>
	/// Created in code rather than assigned in the inspector, then registered and handed to the
	/// load commands.
	/// </summary>
	private AchievementsManager _achievementsManager;
	private AnalyticsManager _analyticsManager;
	private CrashHandlerManager _crashHandlerManager;
	
	
	#region Init

	private void Start()
	{
		Amulet.Logger.Init(new Amulet.Unity.UnityLogger());
		Debug.Log("[CALLENEX] Game Version: " + Application.version);

		Init();
	}

	private void Init()
	{
		// Assigning JsonConvert.DefaultSettings makes these settings apply to every JsonConvert
		// call that passes none of its own; nulls and default values are left out of written JSON.
		JsonSerializerSettings jsonSettings = new JsonSerializerSettings();
		jsonSettings.Formatting = Formatting.Indented;
		jsonSettings.NullValueHandling = NullValueHandling.Ignore;
		jsonSettings.DefaultValueHandling = DefaultValueHandling.Ignore;
		JsonConvert.DefaultSettings = () => jsonSettings;
		
		// The value each Init returns is what gets registered; input Init receives the camera and
		// UI managers, and settings Init receives the audio, analytics and UI managers.
		ServiceLocator.Init();
		ServiceLocator.Current.Register(_sdkManager.Init());
		ServiceLocator.Current.Register(_localizationManager.Init());
		ServiceLocator.Current.Register(_cameraManager);
		ServiceLocator.Current.Register(_uiManager);
		ServiceLocator.Current.Register(_inputManager.Init(_cameraManager, _uiManager));
		
		_analyticsManager = new AnalyticsManager();
		_crashHandlerManager = new CrashHandlerManager();
		
		ServiceLocator.Current.Register(_analyticsManager);
		ServiceLocator.Current.Register(_crashHandlerManager);
		
		ServiceLocator.Current.Register(_settingsManager.Init(_audioManager, _analyticsManager, _uiManager));
		ServiceLocator.Current.Register(_audioManager.Init());
		
		_achievementsManager = new AchievementsManager()
			.Init(_dataStorage, _sdkManager);
		
		ServiceLocator.Current.Register(_achievementsManager);
		
		// Migration
		MigrationService migrationService = new MigrationService();
		// One migration keyed by version 1.4.0 is added before the service is registered.
		migrationService.Add(new Version("1.4.0"), new MigrationSaveFile130to140());
		ServiceLocator.Current.Register(migrationService);
		
		// Runs only after every service above is registered.
		FirstLoad();
	}

	private void FirstLoad()
	{
		// Used by the later fade near the end of the queue; the early 0.15 s fade has its own
		// config.
		FadeConfig fadeConfig = new FadeConfig(1f, 0f, 3f)
		{
			FaderColor = ColorHelper.GridBackgroundColor,
		};

		// Commands run in the order added; the nested logo queue runs as a single step between the
		// first fade and data loading.
		QueueCommand qCommand = new QueueCommand();
		qCommand.Add(new SetInputBlockCommand(true));
		qCommand.Add(new TokyoFadeCommand(new FadeConfig(1f, 1f, 0.15f) {FaderColor = ColorHelper.GridBackgroundColor}));
		{
			QueueCommand logoQueue = new QueueCommand();
			logoQueue.Add(new ShowLogoScreenCommand(_uiManager, true));
			logoQueue.Add(new DelayCommand(0.5f, false));
			logoQueue.Add(new ShowLogoScreenCommand(_uiManager, false));
			logoQueue.Add(new DelayCommand(0.5f, false));
			qCommand.Add(logoQueue);
		}
		qCommand.Add(new LoadDataCommand(_dataStorage, _graphData));
		qCommand.Add(new AsyncLoadSceneCommand("game"));
		qCommand.Add(new SetActiveSceneCommand("game"));
		qCommand.Add(new InitGraphManagerCommand(
			loadParams: new LoadFromSaveParams(), 
			_uiManager, 
			_achievementsManager, 
			_analyticsManager, 
			cameraManager: _cameraManager,
			saveSchema: SaveManager.FirstLoadDefault));
		qCommand.Add(new SwitchToMainMenuCommand(
			_cameraManager,
			null));
		qCommand.Add(new SetGraphLockCommand(true));
		qCommand.Add(new UIShowPanelsCommand(_uiManager, isShow: false));
		qCommand.Add(new PlayMusicCommand());
		qCommand.Add(new TokyoFadeCommand(fadeConfig));
		qCommand.Add(new ShowAgreementsWindowCommand(_uiManager));
		qCommand.Add(new UIAllowUIInputCommand(true));
		qCommand.Add(new ShowMainMenuCommand(_uiManager));
		qCommand.Add(new InitAnalyticsManagersCommand(
			_analyticsManager,
			_crashHandlerManager,
			_backtraceConfig));
		
		// Cached achievements are unlocked only once the whole sequence, including analytics init,
		// has completed.
		qCommand.AddCompleteHandler(_ =>
		{
			_achievementsManager.UnlockCachedAchievements();
		});
		
		qCommand.Execute();
	}

	#endregion

	/// <summary>
	/// Null params fall back to a default instance. The graph is rebuilt from SaveManager.Load, and
	/// the queue ends at the mission zone with panels shown, input unblocked and the graph
	/// unlocked.
	/// </summary>
	public void LoadFromSave(LoadFromSaveParams loadFromSaveParams = null)
	{
		Debug.Log("[CALLENEX] Start loading from save");
		
		if (loadFromSaveParams == null)
		{
			loadFromSaveParams = new LoadFromSaveParams();
		}

		QueueCommand qCommand = new QueueCommand();
		qCommand.Add(new SetInputBlockCommand(true));
		qCommand.Add(new UIAllowUIInputCommand(false));
		qCommand.Add(new ShowLoadingScreenWithFadeCommand(_uiManager, isEnable: true));
		
		qCommand.Add(new DisposeGraphManagerCommand());
		qCommand.Add(new SetActiveSceneCommand("_root"));
		qCommand.Add(new UnloadSceneCommand("game"));
		qCommand.Add(new AsyncLoadSceneCommand("game"));
		qCommand.Add(new SetActiveSceneCommand("game"));
		
		// After scene change, we now need to init all required components.
		qCommand.Add(new InitGraphManagerCommand(
			loadParams: loadFromSaveParams, 
			_uiManager, 
			_achievementsManager, 
			_analyticsManager,
			cameraManager: _cameraManager, 
			saveSchema: SaveManager.Load));
		qCommand.Add(new SwitchToMissionZoneCommand(
			_cameraManager,
			null));

		qCommand.Add(new UIShowPanelsCommand(_uiManager, isShow: true));
		qCommand.Add(new ShowLoadingScreenWithFadeCommand(_uiManager, isEnable: false));
		qCommand.Add(new SetInputBlockCommand(false));
		qCommand.Add(new SetGraphLockCommand(false));
		qCommand.AddCompleteHandler(_ => Debug.Log("[CALLENEX] Complete loading from save"));
		qCommand.Execute();
	}

	/// <summary>
	/// Same reload steps as LoadFromSave, but the graph comes from the default save, stays locked,
	/// panels are hidden, and the queue ends on the main menu.
	/// </summary>
	public void LoadToMainMenu()
	{
		Debug.Log("[CALLENEX] Start loading to Main Menu");
		
		QueueCommand qCommand = new QueueCommand();
		qCommand.Add(new SetInputBlockCommand(true));
		qCommand.Add(new ShowLoadingScreenWithFadeCommand(_uiManager, isEnable: true));
		
		qCommand.Add(new DisposeGraphManagerCommand());
		qCommand.Add(new SetActiveSceneCommand("_root"));
		qCommand.Add(new UnloadSceneCommand("game"));
		qCommand.Add(new AsyncLoadSceneCommand("game"));
		qCommand.Add(new SetActiveSceneCommand("game"));
		
		// After scene change, we now need to init all required components.
		qCommand.Add(new InitGraphManagerCommand(
			loadParams: new LoadFromSaveParams(), 
			_uiManager, 
			_achievementsManager, 
			_analyticsManager,
			cameraManager: _cameraManager, 
			saveSchema: SaveManager.LoadDefaultSave));
		qCommand.Add(new SwitchToMainMenuCommand(
			_cameraManager,
			null));
		
		qCommand.Add(new SetGraphLockCommand(true));
		qCommand.Add(new UIShowPanelsCommand(_uiManager, isShow: false));
		qCommand.Add(new UIAllowUIInputCommand(true));
		qCommand.Add(new ShowLoadingScreenWithFadeCommand(_uiManager, isEnable: false));
		qCommand.Add(new ShowMainMenuCommand(_uiManager));
		qCommand.AddCompleteHandler(_ => Debug.Log("[CALLENEX] Complete loading to Main Menu"));
		qCommand.Execute();
	}

	/// <summary>
	/// Ends in Application.Quit, which does nothing inside the Unity editor.
	/// </summary>
	public void Quit()
	{
		CompleteQuit(false);
	}

	private void CompleteQuit(bool decision)
	{
		Application.Quit();
	}
}
