/// <summary>
/// Production status messages; beyond ProductionStatusType's states, adds storage radius, storage
/// space, renovation and mining cases.
/// </summary>
public enum ProductionStatusMessageType
{
    None = 0,
    Normal = 1,
    Paused = 2,
    NoResources = 3,
    NoMaintenance = 4,
    OutOfStorageRadius = 5,
    NoEmptySpaceInStorage = 6,
    NoEmptySpaceToRenovation = 7,
    NoResourcesToMining = 8
}
