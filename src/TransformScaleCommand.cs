/*
 * Tweens a Transform's local scale from its value when the command executes to a fixed end scale.
 * An eased TokyoLerp supplies the interpolation factor, and the lerp's end completes the command.
 * Termination stops the lerp, if it exists, before the base termination runs.
 */
using Tokyo;
using Tokyo.Command;
using Tokyo.Math;
using UnityEngine;

public class TransformScaleCommand : BaseCommand
{
    private readonly Transform _target;
    private readonly Vector3 _endValue;
    private readonly float _time;
    private readonly EaseType _easeType;
    private readonly bool _isIgnoreTimescale;
    private TokyoLerp _lerp;
    private Vector3 _startScale;
    
    public TransformScaleCommand(Transform target, Vector3 endValue, float time, EaseType easeType = EaseType.InOutCubic, bool isIgnoreTimescale = false)
    {
        _target = target;
        _endValue = endValue;
        _time = time;
        _easeType = easeType;
        _isIgnoreTimescale = isIgnoreTimescale;
    }

    protected override void ExecInternal()
    {
        _startScale = _target.localScale;
        _lerp = new TokyoLerp(_time, _easeType, isIgnoreTimescale: _isIgnoreTimescale);
        // For example, start (1,1,1), end (2,2,2) and a value of 0.5 give a scale of
        // (1.5,1.5,1.5).
        _lerp.OnLerpUpdate += (TokyoLerp lrp) => { _target.localScale = Vector3.Lerp(_startScale, _endValue, lrp.Value); };
        _lerp.OnLerpEnd += _ => NotifyComplete();
    }

    protected override void TerminateInternal()
    {
        _lerp?.Stop();
        
        base.TerminateInternal();
    }
}
