/*
 * Button that shows a location's localized title and, when clicked, runs a fade-switch command to
 * that location's mission zone through the camera manager. Init must run before any click, because
 * the click uses the stored location.
 */
using I2.Loc;
using Tokyo;
using UnityEngine;

public class UILocationTitleBarShortcutButton : MonoBehaviour
{
    [SerializeField] private Localize _title;
    
    private LocationData _location;
    
    public void Init(LocationData location)
    {
        _location = location;
        _title.Term= _location.LocTerm();
    }

    public void OnButtonClick()
    {
        var cmd = new SwitchToMissionZoneWithFadeCommand(ServiceLocator.Current.Get<CameraManager>(), _location);
        cmd.Execute();
    }
}
