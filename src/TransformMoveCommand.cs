/*
 * Tweens a Transform's position to a fixed end point over a set time with easing, in local or
 * world space. Both start positions are captured when the command executes. Each lerp update
 * interpolates from the chosen start by the lerp's current value, and the lerp's end completes the
 * command.
 */
using Tokyo;
using Tokyo.Command;
using Tokyo.Math;
using UnityEngine;

public class TransformMoveCommand : BaseCommand
{
    private readonly Transform _target;
    private readonly Vector3 _endValue;
    private readonly bool _isLocal;
    private readonly float _time;
    private readonly EaseType _easeType;
    private readonly bool _isIgnoreTimescale;
    
    private TokyoLerp _lerp;
    private Vector3 _startLocalPosition;
    private Vector3 _startWorldPosition;

    public TransformMoveCommand(Transform target, Vector3 endValue, bool isLocal, float time, EaseType easeType = EaseType.InOutCubic, bool isIgnoreTimescale = false)
    {
        _target = target;
        _endValue = endValue;
        _isLocal = isLocal;
        _time = time;
        _easeType = easeType;
        _isIgnoreTimescale = isIgnoreTimescale;
    }

    protected override void ExecInternal()
    {
        // Both spaces are captured so the update only has to read the one that matches _isLocal.
        _startLocalPosition = _target.localPosition;
        _startWorldPosition = _target.position;
        _lerp = new TokyoLerp(_time, _easeType, isIgnoreTimescale: _isIgnoreTimescale);
        _lerp.OnLerpUpdate += (TokyoLerp lrp) =>
        {
            if (_isLocal)
            {
                // Vector3.Lerp clamps its factor to 0..1, so an eased value outside that range
                // cannot overshoot the end point.
                _target.localPosition = Vector3.Lerp(_startLocalPosition, _endValue, lrp.Value);
            }
            else
            {
                _target.position = Vector3.Lerp(_startWorldPosition, _endValue, lrp.Value);
            }
        };
        _lerp.OnLerpEnd += _ => NotifyComplete();
    }

    protected override void TerminateInternal()
    {
        // The null check covers a termination that arrives before ExecInternal has created the
        // lerp.
        _lerp?.Stop();
        
        base.TerminateInternal();
    }
}
