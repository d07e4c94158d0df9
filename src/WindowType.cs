/// <summary>
/// Window identifiers with None as zero; DemoEndWindow sits apart at 100 from the sequential
/// values.
/// </summary>
public enum WindowType 
{
    None = 0,
    Inspector = 1,
    BuildMenu = 2,
    ResearchMenu = 3,
    PauseMenu = 4,
    AgreementsWindow = 5,
    SettingsMenu = 6,
    CreditsWindow = 7,
    MainMenu = 8,
    SelectSaveMenu = 9,
    DemoEndWindow = 100,
}
