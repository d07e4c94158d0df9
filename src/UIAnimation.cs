/*
 * Component that shows and hides its RectTransform by scaling between 0 and 1 or by fading
 * CanvasGroup alpha between 0 and 1, chosen by the serialized animation type. Show and Hide pick
 * the direction and the duration. An immediate request, or a duration Mathf.Approximately treats
 * as zero, sets the end value directly; otherwise a scale or opacity command runs with the
 * configured easing. Each request first terminates any running command, so the latest call wins.
 * The completion callback is only attached on the animated path, so the immediate path never
 * invokes it.
 */
using System;
using Tokyo;
using Tokyo.Command;
using Tokyo.Math;
using UnityEngine;

public class UIAnimation : MonoBehaviour
{
    #region PRIVATE_PROPERTIES

    [Header("UIAnimation")]
    [SerializeField] protected float _showDuration = 0.5f;
    [SerializeField] protected float _hideDuration = 0.5f;
    [SerializeField] protected EaseType _easing;
    [SerializeField] private UIAnimationType _animationType;
    
    /// <summary>
    /// Protected so the move subclass shares the same lazily resolved target.
    /// </summary>
    protected RectTransform _target;
    
    private ScaleRectCommand _scaleCommand;
    private OpacityRectCommand _opacityCommand;

    #endregion
    
    #region PUBLIC_METHODS

    public virtual void Show(bool isImmediately = false, Action<ICommand> showComplete = null)
    {
        if (_target == null)
        {
            _target = GetComponent<RectTransform>();
        }

        // These are two independent checks; a type matching neither leaves the rect untouched.
        if (_animationType == UIAnimationType.Scale)
        {
            CreateScaleCommand(0, 1, isImmediately ? 0 : _showDuration, showComplete);
        }
        if (_animationType == UIAnimationType.Opacity)
        {
            CreateOpacityCommand(0, 1, isImmediately ? 0 : _showDuration, showComplete);
        }
    }

    public virtual void Hide(bool isImmediately = false, Action<ICommand> hideComplete = null)
    {
        if (_target == null)
        {
            _target = GetComponent<RectTransform>();
        }

        if (_animationType == UIAnimationType.Scale)
        {
            CreateScaleCommand(1, 0, isImmediately ? 0 : _hideDuration, hideComplete);
        }
        if (_animationType == UIAnimationType.Opacity)
        {
            CreateOpacityCommand(1, 0, isImmediately ? 0 : _hideDuration, hideComplete);
        }
    }

    #endregion

    #region PRIVATE_METHODS

    private void CreateScaleCommand(float fromScale, float toScale, float duration, Action<ICommand> callback = null)
    {
        KillAllCommands();
        
        if (Mathf.Approximately(duration, 0.0f))
        {
            _target.localScale = new Vector3(toScale, toScale, 1);
        }
        else
        {
            _scaleCommand = new ScaleRectCommand(_target, fromScale, toScale, duration, _easing);
            // Unlike UIAnimationMove, the callback is attached here without a Terminated check.
            _scaleCommand.AddCompleteHandler(callback);
            _scaleCommand.Execute();
        }
    }
    
    private void CreateOpacityCommand(float from, float to, float duration, Action<ICommand> callback = null)
    {
        KillAllCommands();

        if (Mathf.Approximately(duration, 0.0f))
        {
            // As in OpacityRectCommand, a missing CanvasGroup is added so alpha can be set.
            var cg = _target.GetComponent<CanvasGroup>();
            if (cg == null)
            {
                cg = _target.gameObject.AddComponent<CanvasGroup>();
            }

            cg.alpha = to;            
        }
        else
        {
            _opacityCommand = new OpacityRectCommand(_target, from, to, duration, _easing);
            _opacityCommand.AddCompleteHandler(callback);
            _opacityCommand.Execute();
        }
    }

    private void KillAllCommands()
    {
        // Both kinds are terminated whichever type is active; a null field means that kind has not
        // run.
        _scaleCommand?.TerminateCommand();
        _opacityCommand?.TerminateCommand();
    }

    #endregion
}
