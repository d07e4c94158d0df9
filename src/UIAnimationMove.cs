/*
 * Subclass that shows and hides by moving the anchored position between a hide point and a show
 * point instead of scaling or fading. The setters change those points, and the change takes effect
 * on the next Show or Hide. Each call terminates the running move first. The completion callback
 * is forwarded only when the command was not terminated.
 */
using System;
using Tokyo.Command;
using UnityEngine;

public class UIAnimationMove : UIAnimation
{
    #region PRIVATE_PROPERTIES

    [Header("UIAnimationMove")]
    [SerializeField] private bool _modifiedX;
    [SerializeField] private bool _modifiedY;
    [SerializeField] private Vector2 _showPosition;
    [SerializeField] private Vector2 _hidePosition;

    private MoveRectCommand _animationCommand;

    #endregion

    #region PUBLIC_METHODS

    public override void Show(bool isImmediately = false, Action<ICommand> showComplete = null)
    {
        if (_target == null)
        {
            _target = GetComponent<RectTransform>();
        }

        // Show always starts from the hide point, not the current position, so a Show during an
        // unfinished Hide first jumps back to the hide point on the flagged axes.
        CreateMoveCommand(_hidePosition, _showPosition, isImmediately ? 0 : _showDuration, showComplete);
    }

    public override void Hide(bool isImmediately = false, Action<ICommand> hideComplete = null)
    {
        if (_target == null)
        {
            _target = GetComponent<RectTransform>();
        }

        CreateMoveCommand(_showPosition, _hidePosition, isImmediately ? 0 : _hideDuration, hideComplete);
    }

    public void SetShowPosition(Vector2 showPosition)
    {
        _showPosition = showPosition;
    }

    public void SetHidePosition(Vector2 hidePosition)
    {
        _hidePosition = hidePosition;
    }

    #endregion

    #region PRIVATE_METHODS

    private void CreateMoveCommand(Vector2 fromAP, Vector2 toAP, float duration, Action<ICommand> callback = null)
    {
        _animationCommand?.TerminateCommand();
        
        if (Mathf.Approximately(duration, 0.0f))
        {
            // The immediate path sets both axes regardless of the modified-axis flags and does not
            // call the callback.
            _target.anchoredPosition = toAP;
        }
        else
        {
            _animationCommand = new MoveRectCommand(_target, fromAP, toAP, _modifiedX, _modifiedY, duration, _easing);
            _animationCommand.AddCompleteHandler(cmd =>
            {
                if (!cmd.Terminated)
                {
                    callback?.Invoke(cmd);
                }
            });
            _animationCommand.Execute();
        }
    }

    #endregion
}
