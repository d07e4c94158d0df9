/*
 * Runs a location switch behind a fade out and fade in, with input and graph changes blocked and
 * the current window closed first. A QueueCommand runs the three steps in order, and its
 * completion handler releases both locks before reporting this command complete.
 */
using CALLENEX.Input;
using Tokyo.Command;
using Tokyo.Fader;

public class SwitchToMissionZoneWithFadeCommand : BaseCommand
{
    private readonly LocationData _targetLocation;
    private readonly CameraManager _cameraManager;
    private readonly UIManager _uiManager;

    public SwitchToMissionZoneWithFadeCommand(CameraManager cameraManager, LocationData location) 
    {
        _targetLocation = location;
        _cameraManager = cameraManager;
        _uiManager = ServiceLocator.Current.Get<UIManager>();
    }

    protected override void ExecInternal()
    {
        InputManager.BlockInput(true);
        GraphManager.LockChanges(true);
        _uiManager.CloseCurrentWindow();
        
        QueueCommand queueCommand = new QueueCommand();
        queueCommand.Add(new TokyoFadeCommand(new FadeConfig(0f, 1f, 0.5f)));
        queueCommand.Add(new SwitchToMissionZoneCommand(_cameraManager, _targetLocation));
        queueCommand.Add(new TokyoFadeCommand(new FadeConfig(1f, 0f, 0.5f)));
        // Unlocking happens only here, so both locks stay held until the queue reports completion.
        queueCommand.AddCompleteHandler((_)=> {
            InputManager.BlockInput(false);
            GraphManager.LockChanges(false);
            NotifyComplete(); 
        });
        queueCommand.Execute();
    }
}
