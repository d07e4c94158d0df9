/*
 * Fades a TextMeshPro's alpha from its value when the command executes to a fixed end alpha. The
 * lerp here is given both endpoints, so its Value is written straight to alpha on each update. The
 * lerp's end completes the command, and termination stops it.
 */
using TMPro;
using Tokyo;
using Tokyo.Command;
using Tokyo.Math;
using UnityEngine;

public class UITextMeshProFadeCommand : BaseCommand
{
    private readonly TextMeshPro _target;
    private readonly float _endValue;
    private readonly float _time;
    private readonly EaseType _easeType;
    private readonly bool _isIgnoreTimescale;
    private TokyoLerp _lerp;
    private float _startValue;
    
    public UITextMeshProFadeCommand(TextMeshPro target, float endValue, float time, EaseType easeType = EaseType.InOutCubic, bool isIgnoreTimescale = false)
    {
        _target = target;
        _endValue = endValue;
        _time = time;
        _easeType = easeType;
        _isIgnoreTimescale = isIgnoreTimescale;
    }

    protected override void ExecInternal()
    {
        // Reading alpha at execution time means the fade starts from whatever the text shows at
        // that moment.
        _startValue = _target.alpha;
        _lerp = new TokyoLerp(_startValue, _endValue, _time, _easeType, isIgnoreTimescale: _isIgnoreTimescale);
        _lerp.OnLerpUpdate += (TokyoLerp lrp) => { _target.alpha = lrp.Value; };
        _lerp.OnLerpEnd += _ => NotifyComplete();
    }

    protected override void TerminateInternal()
    {
        _lerp?.Stop();
        
        base.TerminateInternal();
    }
}
