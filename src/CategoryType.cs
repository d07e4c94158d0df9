/// <summary>
/// Categories: food, wear, materials and misc, numbered from zero.
/// </summary>
public enum CategoryType
{
    Food = 0,
    Wear = 1,
    Materials = 2,
    Misc = 3
}
