/// <summary>
/// Directions a UI animation can use: right, left, top, bottom.
/// </summary>
public enum UIAnimationDirectionType
{
    Right = 0,
    Left = 1,
    Top = 2,
    Bottom = 3
}
