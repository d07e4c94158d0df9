/// <summary>
/// Core production states: normal, paused, lacking resources or lacking maintenance.
/// </summary>
public enum ProductionStatusType
{
    Normal = 0,
    Paused = 1,
    NoResources = 2,
    NoMaintenance = 3
}
