/// <summary>
/// Contract for analytics setup, opting out, and quest start and completion events.
/// </summary>
public interface IAnalyticsService
{
    void Init();
    void OptOut();
    void StartQuest(string questName);
    void CompleteQuest(string questName);
}
