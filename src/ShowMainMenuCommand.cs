/*
 * Command that opens the main menu window and completes in the same call, without waiting on the
 * window.
 */
using Tokyo.Command;

public class ShowMainMenuCommand : BaseCommand
{
    #region PRIVATE_METHODS

    private readonly UIManager _uiManager;

    #endregion
    
    #region PUBLIC_METHODS

    public ShowMainMenuCommand(UIManager uiManager)
    {
        _uiManager = uiManager;
    }

    protected override void ExecInternal()
    {
        _uiManager.OpenWindow(WindowType.MainMenu);
        
        NotifyComplete();
    }

    #endregion
}
