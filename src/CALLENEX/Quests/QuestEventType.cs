namespace CALLENEX.Quests
{
    /// <summary>
    /// The kind of game event a quest objective counts.
    /// </summary>
    public enum QuestEventType
    {
        Build,
        Collect,
        ConnectConstructions,
        DisconnectConstructions,
        ConnectTrainLink,
        ConnectWaterLink,
        MoveConstruction,
        Research,
        SendToMission,
        UI,
        HiddenObjective
    }
}
