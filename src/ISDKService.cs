/// <summary>
/// Contract for an SDK service's setup, Unity update hook and disposal.
/// </summary>
public interface ISDKService
{
    void Init();
    void Dispose();
    void UnityUpdate();
}
