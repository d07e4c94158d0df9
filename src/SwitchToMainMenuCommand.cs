/*
 * Runs the base camera setup, then places the camera unclamped at a fixed point, sized by the
 * intro curve's first key.
 */
using UnityEngine;

public class SwitchToMainMenuCommand : SwitchToMissionZoneCommand
{
    public SwitchToMainMenuCommand(CameraManager cameraManager, LocationData targetLocation = null) : base(cameraManager, targetLocation)
    {
    }

    protected override void SetupCamera()
    {
        base.SetupCamera();

        _cameraManager.SetCameraRough(new Vector3(44, 127), _cameraManager.IntroSizeCurve[0].value);
    }
}
