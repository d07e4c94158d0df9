/// <summary>
/// Identifiers for UI panels, from title bar to quick build.
/// </summary>
public enum PanelType
{
    TitleBar = 0,
    GameSpeedBar = 1,
    ResourcesPanel = 2,
    QuestPanel = 3,
    FunctionButtonsPanel = 4,
    QuickBuildPanel = 5
}
