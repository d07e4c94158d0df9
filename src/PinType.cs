/// <summary>
/// Pin direction: Out is zero, In is one.
/// </summary>
public enum PinType
{
    Out = 0,
    In = 1
}
