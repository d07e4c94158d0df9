/// <summary>
/// Node generator states: cursor, under construction, working or locked.
/// </summary>
public enum NodeGeneratorStateType
{
    Cursor = 0,
    UnderConstruction = 1,
    Work = 2,
    Locked = 3,
}
