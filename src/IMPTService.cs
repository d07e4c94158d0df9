/// <summary>
/// Marks the managers that are registered with the service locator.
/// </summary>
public interface IMPTService
{
}
