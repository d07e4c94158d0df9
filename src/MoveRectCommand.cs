/*
 * Command that animates a RectTransform's anchored position between two points over a set time
 * with easing, and completes when the interpolation ends. Only axes flagged as modified are
 * interpolated; the other axis keeps the rect's current value on every update.
 */
using Tokyo;
using Tokyo.Command;
using Tokyo.Math;
using UnityEngine;

public class MoveRectCommand : BaseCommand
{
    #region PRIVATE_PROEPRTIES

    readonly RectTransform _rect;
    private readonly Vector2 _fromAP;
    private readonly Vector2 _toAP;
    private readonly bool _modifiedX;
    private readonly bool _modifiedY;
    private readonly float _time;
    private readonly EaseType _ease;

    #endregion

    #region PUBLIC_METHODS

    public MoveRectCommand(
        RectTransform rect,
        Vector2 fromAP,
        Vector2 toAP,
        bool modifiedX, 
        bool modifiedY, 
        float time, 
        EaseType easeType = EaseType.Linear)
    {
        _rect = rect;
        _fromAP = fromAP;
        _toAP = toAP;
        _modifiedX = modifiedX;
        _modifiedY = modifiedY;
        _time = time;
        _ease = easeType;
    }

    protected override void ExecInternal()
    {
        // Built from time and ease only; its Value is used as the Mathf.Lerp factor, which
        // Mathf.Lerp clamps to 0..1.
        var lerp = new TokyoLerp(_time, _ease);
        lerp.OnLerpUpdate += lrp =>
        {
            // The current position is read on each update so an unflagged axis is kept; e.g. with
            // only X flagged, Y stays where other code left it.
            var anchoredPos = _rect.anchoredPosition;

            if (_modifiedX)
            {
                anchoredPos.x = Mathf.Lerp(_fromAP.x, _toAP.x, lrp.Value);
            }

            if (_modifiedY)
            {
                anchoredPos.y = Mathf.Lerp(_fromAP.y, _toAP.y, lrp.Value);
            }

            _rect.anchoredPosition = anchoredPos;
        };
        
        // Completion is reported from the lerp's end event, so the command counts as running for
        // the whole duration.
        lerp.OnLerpEnd += _ =>
        {
            NotifyComplete();
        };
    }
    #endregion
}
