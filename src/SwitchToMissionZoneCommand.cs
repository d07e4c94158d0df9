/*
 * Moves the location graph to a target location, or re-renders the current one when no target is
 * given, then sets up the camera and renders before reporting completion. A quest UI event fires
 * only when the location actually changes. SetupCamera is a virtual hook, so subclasses can change
 * the camera handling.
 */
using CALLENEX;
using CALLENEX.Quests;
using Tokyo;
using Tokyo.Command;

public class SwitchToMissionZoneCommand : BaseCommand 
{
    private readonly LocationData _targetLocation;
    protected readonly CameraManager _cameraManager;

    public SwitchToMissionZoneCommand(CameraManager cameraManager, LocationData targetLocation = null)
    { 
        _targetLocation = targetLocation;
        _cameraManager = cameraManager;
    }

    protected override void ExecInternal()
    {
        QuestManager questSystem = ServiceLocator.Current.Get<QuestManager>();
        LocationData currentLocation = DataManager.GraphData.CurrentLocation;
        // A null target keeps the current location, so the command acts as a refresh that raises
        // no quest event.
        LocationData newLocation = _targetLocation != null ? _targetLocation : currentLocation;
        
        UnityEngine.Debug.Log($"[CALLENEX] Switch location from {currentLocation.ID} to {newLocation.ID}");
        if (currentLocation != newLocation)
        {
            questSystem.SendEvent(QuestEventType.UI, DataManager.QuestUIEventTypes.MoveToMissionClick, newLocation);
        }

        MBSingleton<GraphManager>.Instance().SetCurrentLocation(newLocation);

        SetupCamera();
        MBSingleton<GraphManager>.Instance().RenderCurrentLocation();
        
        NotifyComplete();
    }
    protected virtual void SetupCamera() { _cameraManager.ChangeMissionZone(); }
}
