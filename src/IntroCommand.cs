/*
 * Plays the opening camera move after a one-second wait. Over four seconds it eases the camera
 * from its current position to the master location's start position and takes the size from the
 * intro size curve. It then unlocks graph changes and input, shows the UI panels and completes.
 */
using System.Collections;
using CALLENEX.Input;
using Tokyo;
using Tokyo.Command;
using Tokyo.Math;
using UnityEngine;

public class IntroCommand : BaseCommand
{
    private readonly CameraManager _cameraManager;
    private readonly UIManager _uiManager;

    public IntroCommand(CameraManager cameraManager, UIManager uiManager)
    {
        _cameraManager = cameraManager;
        _uiManager = uiManager;
    }

    protected override void ExecInternal()
    {
        //Need to execute Intro after a little delay.
        MBSingletonDD<GameManager>.Instance().StartCoroutine(DelayedIntroAnimation());
    }

    private IEnumerator DelayedIntroAnimation()
    {
        yield return new WaitForSeconds(1f);

        var lerp = new TokyoLerp(4f, EaseType.easeInOutCirc, UpdateType.Update);
        Vector2 fromPos = _cameraManager.VirtualCameraPosition;
        Vector2 toPos = DataManager.GetConfig<LocationData>("location.master").StartCameraPosition;

        // Moves go through SetCameraRough, so nothing is clamped or recorded per location. The
        // curve is sampled at the same l.Value that drives the position, which keeps size and
        // position in step.
        lerp.OnLerpUpdate += (l) =>
        {
            var camPos = Vector3.Lerp(fromPos, toPos, l.Value);
            var camSize = _cameraManager.IntroSizeCurve.Evaluate(l.Value);
            _cameraManager.SetCameraRough(camPos, camSize);
        };

        lerp.OnLerpEnd += (_) => { OnIntroComplete(); };
    }

    private void OnIntroComplete()
    {
        GraphManager.LockChanges(false);
        InputManager.BlockInput(false);
        _uiManager.ShowPanels();
        NotifyComplete();
    }
}
