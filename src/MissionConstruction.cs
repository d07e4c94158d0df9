/*
 * Replaces the inspector buttons with a single go-to-mission button. Pressing it switches the
 * camera to the configured mission location through a fade command and closes the inspector.
 */
using Tokyo;
using Tokyo.Command;

public class MissionConstruction : BaseConstruction
{
    private bool _blockGoToMissionFlag;

    public override void Init(ConstructionData config, BaseNode baseNode)
    {
        base.Init(config, baseNode);
        InitHandleInspector();
    }
    
    private void InitHandleInspector()
    {
        InspectorButtonHandlers.Clear();
            
        InspectorButtonHandlers.Add(new UIConstructionInspectorButtonHandler(
            "Terms/term.gotomission",
            false,
            true,
            callback =>
            {
                // _blockGoToMissionFlag makes further presses do nothing while a switch is
                // running; it is cleared only when the command reports completion.
                if (Config.goToMissionLocation == null || _blockGoToMissionFlag) return;

                _blockGoToMissionFlag = true;
                
                var command = new SwitchToMissionZoneWithFadeCommand(
                    ServiceLocator.Current.Get<CameraManager>(),
                    Config.goToMissionLocation
                );

                command.AddCompleteHandler(_ => { _blockGoToMissionFlag = false; });
                command.Execute();
                ServiceLocator.Current.Get<UIManager>().CloseWindow(WindowType.Inspector);
            }
        ));
    }
}
