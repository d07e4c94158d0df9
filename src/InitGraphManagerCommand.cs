/*
 * Starts GraphManager's initialisation as a coroutine hosted by the GameManager singleton and
 * passes NotifyComplete as its callback. The command therefore stays running until initialisation
 * reports that it is done.
 */
using System;
using CALLENEX.Services;
using Tokyo;
using Tokyo.Command;

public class InitGraphManagerCommand : BaseCommand
{
    private readonly LoadFromSaveParams _loadFromSaveParams;
    private readonly UIManager _uiManager;
    private readonly AchievementsManager _achievementsManager;
    private readonly AnalyticsManager _analyticsManager;
    private readonly CameraManager _cameraManager;
    private readonly Func<LevelSaveSchema> _saveSchemaCallback;

    public InitGraphManagerCommand(LoadFromSaveParams loadParams, UIManager uiManager, AchievementsManager achievementsManager, AnalyticsManager analyticsManager, CameraManager cameraManager, Func<LevelSaveSchema> saveSchema)
    {
        _loadFromSaveParams = loadParams;
        _uiManager = uiManager;
        _achievementsManager = achievementsManager;
        _analyticsManager = analyticsManager;
        _cameraManager = cameraManager;
        _saveSchemaCallback = saveSchema;
    }

    protected override void ExecInternal()
    {
        // The save schema callback is invoked here, so it returns the save state present when the
        // command runs, not when it was queued.
        MBSingletonDD<GameManager>.Instance().StartCoroutine(GraphManager.Instance().Init(_loadFromSaveParams, _uiManager, _achievementsManager, _analyticsManager, _cameraManager, _saveSchemaCallback.Invoke(), NotifyComplete));
    }
}
