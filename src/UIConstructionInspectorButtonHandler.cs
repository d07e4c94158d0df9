/*
 * Holds the label term, the toggle flag and state, and the click and refresh callbacks for one
 * inspector button; a click runs the click callback and then the refresh callback.
 */
using System;

public class UIConstructionInspectorButtonHandler
{
    public bool IsToggle { get; private set; }

    public bool ToggleState { get; set; }

    public string Term;

    public Action<UIConstructionInspectorButtonHandler> OnButtonClick;
    public Action OnVisualNeedUpdate;

    public UIConstructionInspectorButtonHandler(
        string term, bool isToggle, bool toggleState = false, Action<UIConstructionInspectorButtonHandler> onButtonClick = null)
    {
        Term = term;
        IsToggle = isToggle;
        ToggleState = toggleState;
        OnButtonClick = onButtonClick;
        OnVisualNeedUpdate?.Invoke();
    }

    /// <summary>
    /// The click callback runs before the visual refresh, so any change it makes to ToggleState is
    /// already set when the button redraws.
    /// </summary>
    public void OnInspectorButtonClick()
    {
        OnButtonClick?.Invoke(this);
        OnVisualNeedUpdate?.Invoke();
    }
}
