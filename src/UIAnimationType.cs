/// <summary>
/// UI animation kinds: movement, scaling or opacity change.
/// </summary>
public enum UIAnimationType
{
    Move = 0,
    Scale = 1,
    Opacity = 2
}
