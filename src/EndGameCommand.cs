/*
 * Plays a scripted end-game sequence. For each configured step it fades, switches to that step's
 * location, shows its message and pans the camera, and at the end it returns to the location that
 * was current when the command was built. Input, graph edits and UI stay off for the whole run and
 * are restored only in the queue's completion handler, just before the command completes.
 */
using System.Collections.Generic;
using CALLENEX.Input;
using Tokyo.Command;
using Tokyo.Fader;
using Tokyo.Math;
using UnityEngine;

public class EndGameCommand : BaseCommand
{
  private readonly List<EndGameMessageStepData> _steps;
  private readonly CameraManager _cameraManager;
  private readonly UIManager _uiManager;
  private readonly LocationData _currentLocation;

  /// <summary>
  /// Data and managers are read at construction, so DataManager's storages must already be set.
  /// </summary>
  public EndGameCommand()
  {
    _steps = DataManager.DataStorage.EndGameMessageSteps;
    _cameraManager = ServiceLocator.Current.Get<CameraManager>();
    _uiManager = ServiceLocator.Current.Get<UIManager>();
    _currentLocation = DataManager.GraphData.CurrentLocation;
  }

  protected override void ExecInternal()
  {
    var commandQueue = new QueueCommand();
    InputManager.BlockInput(true);
    GraphManager.LockChanges(true);
    _uiManager.ShowAllUI(false);

    foreach (var step in _steps)
    {
      commandQueue.Add(AddStep(step));
    }

    commandQueue.Add(AddStep()); //empty final step

    commandQueue.AddCompleteHandler(_ =>
    {
      InputManager.BlockInput(false);
      GraphManager.LockChanges(false);
      _uiManager.ShowAllUI(true);
      NotifyComplete();
    });

    commandQueue.Execute();
  }

  /// <summary>
  /// A null step is the closing step: zero duration, the stored current location, and a plain fade
  /// back with no camera pan.
  /// </summary>
  private QueueCommand AddStep(EndGameMessageStepData step = null)
  {
    var parallelCommand = new ParallelCommand();
    var queueCommand = new QueueCommand();

    var duration = step != null ? step.Duration : 0f;
    var location = step != null ? step.Location : _currentLocation;
    queueCommand.Add(new TokyoFadeCommand(new FadeConfig(0, 1, 0.5f)));
    queueCommand.Add(new SwitchToMissionZoneCommand(_cameraManager, location));
    queueCommand.Add(new ShowEndGameMessageCommand(step));

    if (step != null)
    {
      parallelCommand.Add(new LerpCameraCommand(step.FromPosition, step.ToPosition, duration, EaseType.easeInOutCirc));
      parallelCommand.Add(new TokyoFadeCommand(new FadeConfig(1, 0, 0.5f)));
      queueCommand.Add(parallelCommand);
    }
    else
    {
      queueCommand.Add(new TokyoFadeCommand(new FadeConfig(1, 0, 0.5f)));
    }

    return queueCommand;
  }
}
