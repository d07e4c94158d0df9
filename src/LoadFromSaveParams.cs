/// <summary>
/// Plain holder of three boolean options used when loading from a save.
/// </summary>
public class LoadFromSaveParams
{
    public bool IsGenerateRandomMap;
    public bool IsKeyEventsOnlyQuestMode;
    public bool IsOverwriteQuestMode;
}
