/// <summary>
/// Inspector widget kinds, with spaced numeric values and None as zero.
/// </summary>
public enum UIInspectorWidgetType
{
    None = 0,
    TopButtonsWidget = 10,
    WarningWidget = 12,
    RecipeWidget = 15,
    NodeStorageWidget = 17,
    StorageWidget = 20,
    MaintenanceWidget = 30,
    TogglesWidget = 40,
}
