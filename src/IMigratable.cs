/// <summary>
/// Contract that migrates data of any type in place by reference.
/// </summary>
public interface IMigratable
{
    void Migrate<T>(ref T data);
}
