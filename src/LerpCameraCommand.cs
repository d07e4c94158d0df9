/*
 * Moves the camera in a straight line between two points over a set duration and completes when
 * the lerp ends. The start point is fixed when the command is built. With the execute flag set, it
 * is read again from the camera when the command runs, which matters when the command waits in a
 * queue behind other moves.
 */
using CALLENEX;
using Tokyo;
using Tokyo.Command;
using Tokyo.Math;
using UnityEngine;

public class LerpCameraCommand : BaseCommand
{
    private Vector2 _fromPosition;
    private readonly Vector2 _toPosition;
    private readonly float _duration;
    private readonly EaseType _easeType;
    private readonly bool _isUpdateStartPositionOnExecute;
    private readonly CameraManager _cameraManager;

    //This constructor lock current position on creation
    public LerpCameraCommand(Vector2 toPosition,
        float duration, EaseType easeType = EaseType.none, bool isUpdateStartPositionOnExecute = false)
    {
        _cameraManager = ServiceLocator.Current.Get<CameraManager>();

        _fromPosition = _cameraManager.VirtualCameraPosition;
        _toPosition = toPosition;
        _duration = duration;
        _easeType = easeType;
        _isUpdateStartPositionOnExecute = isUpdateStartPositionOnExecute;
    }

    //This constructor lock given position on creation
    public LerpCameraCommand(Vector2 fromPosition, Vector2 toPosition,
        float duration, EaseType easeType = EaseType.none, bool isUpdateStartPositionOnExecute = false)
    {
        _cameraManager = ServiceLocator.Current.Get<CameraManager>();

        _fromPosition = fromPosition;
        _toPosition = toPosition;
        _duration = duration;
        _easeType = easeType;
        _isUpdateStartPositionOnExecute = isUpdateStartPositionOnExecute;
    }

    protected override void ExecInternal()
    {
        if (_isUpdateStartPositionOnExecute)
        {
            _fromPosition = _cameraManager.VirtualCameraPosition;
        }

        // The lerp itself runs without easing; the chosen easing is applied to Progress in the
        // update handler instead.
        var lerp = new TokyoLerp(_duration, EaseType.none, UpdateType.Update, true);

        lerp.OnLerpUpdate += (l) =>
        {
            var val = TokyoEasings.Ease(l.Progress, _easeType);
            var lerpPos = Vector3.Lerp(_fromPosition, _toPosition, val);
            // Passing true without calcDistance leaves quest move tracking untouched. Each point
            // is still clamped to the current location, and its z of 0 becomes -10.
            _cameraManager.SetCameraPosition(lerpPos, true);
        };

        lerp.OnLerpEnd += (_) => { NotifyComplete(); };
    }
}
