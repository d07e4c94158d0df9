/// <summary>
/// Construction behaviour groups, from base construction through storage to triggers.
/// </summary>
public enum ConstructionBehaviourGroupType
{
    BaseConstruction = 0,
    Storage = 1,
    Mission = 2,
    ResourceZonesConstruction = 3,
    RenovationConstruction = 4,
    Pillar = 5,
    Trigger = 6,
}
