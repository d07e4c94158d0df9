/*
 * Command that asks the UI manager to show the end-game message and completes immediately; the
 * first argument tells the UI whether step data was supplied.
 */
using Tokyo.Command;

public class ShowEndGameMessageCommand : BaseCommand
{
    #region PRIVATE_PROPERTIES

    private readonly UIManager _uiManager;
    private readonly EndGameMessageStepData _config;
    
    #endregion

    #region PUBLIC_METHODS

    public ShowEndGameMessageCommand(EndGameMessageStepData config = null)
    {
        // Fetched from the service locator at construction, so the UI manager must be registered
        // before this command is created.
        _uiManager = ServiceLocator.Current.Get<UIManager>();
        _config = config;
    }

    protected override void ExecInternal()
    {
        _uiManager.ShowEndGameMessage(_config != null, _config);
        
        NotifyComplete();
    }

    #endregion
}
