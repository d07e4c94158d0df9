/// <summary>
/// Contract for unlocking one achievement by ID or a cached batch.
/// </summary>
public interface IAchievementsService
{
    void UnlockAchievement(string id);
    void UnlockCachedAchievements(string[] ids);
}
