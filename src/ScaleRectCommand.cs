/*
 * Command that scales a RectTransform uniformly in X and Y from one value to another over a set
 * time with easing, and completes when the interpolation ends.
 */
using Tokyo;
using Tokyo.Command;
using Tokyo.Math;
using UnityEngine;

public class ScaleRectCommand : BaseCommand
{
    #region PRIVATE_PROEPRTIES

    readonly RectTransform _rect;
    private readonly float _fromScale;
    private readonly float _toScale;
    private readonly float _time;
    private readonly EaseType _ease;

    #endregion

    #region PUBLIC_METHODS

    public ScaleRectCommand(
        RectTransform rect,
        float fromScale,
        float toScale,
        float time, 
        EaseType easeType = EaseType.Linear)
    {
        _rect = rect;
        _fromScale = fromScale;
        _toScale = toScale;
        _time = time;
        _ease = easeType;
    }

    protected override void ExecInternal()
    {
        var lerp = new TokyoLerp(_fromScale, _toScale, _time, _ease);
        lerp.OnLerpUpdate += lrp =>
        {
            // X and Y both take the lerp value, and Z is set to 1 on every update whatever it was
            // before.
            _rect.localScale = new Vector3(lrp.Value, lrp.Value, 1);
        };
        
        lerp.OnLerpEnd += _ =>
        {
            NotifyComplete();
        };
    }
    #endregion
}
