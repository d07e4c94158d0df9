/*
 * Command that fades a RectTransform by driving its CanvasGroup alpha from one value to another
 * over a set time with easing, and completes when the interpolation ends.
 */
using Tokyo;
using Tokyo.Command;
using Tokyo.Math;
using UnityEngine;

public class OpacityRectCommand : BaseCommand
{
    #region PRIVATE_PROEPRTIES

    readonly RectTransform _rect;
    private readonly float _from;
    private readonly float _to;
    private readonly float _time;
    private readonly EaseType _ease;

    #endregion

    #region PUBLIC_METHODS

    public OpacityRectCommand(
        RectTransform rect,
        float from,
        float to,
        float time, 
        EaseType easeType = EaseType.Linear)
    {
        _rect = rect;
        _from = from;
        _to = to;
        _time = time;
        _ease = easeType;
    }

    protected override void ExecInternal()
    {
        var cg = _rect.GetComponent<CanvasGroup>();
        // A missing CanvasGroup is added so the fade works on any rect; the component stays on the
        // object afterwards.
        if (cg == null)
        {
            cg = _rect.gameObject.AddComponent<CanvasGroup>();
        }
        
        var lerp = new TokyoLerp(_from, _to, _time, _ease);
        lerp.OnLerpUpdate += lrp =>
        {
            // The lerp value is written to alpha directly, so from and to are alpha values, e.g. 0
            // to 1 for a fade-in.
            cg.alpha = lrp.Value;
        };
        
        lerp.OnLerpEnd += _ =>
        {
            NotifyComplete();
        };
    }
    #endregion
}
