/*
 * Command that calls ShowPanels or HidePanels on the UI manager according to the flag given at
 * construction. It then reports completion in the same call, without waiting for anything those
 * methods start.
 */
using Tokyo.Command;

/* This command show\hide all main panels in the game.
 */
public class UIShowPanelsCommand : BaseCommand
{
    #region PRIVATE_PROPERTIES

    private readonly UIManager _uiManager;
    private readonly bool _isShow;
    
    #endregion
    
    #region PUBLIC_METHODS

    public UIShowPanelsCommand(UIManager uiManager, bool isShow)
    {
        _uiManager = uiManager;
        _isShow = isShow;
    }
    
    protected override void ExecInternal()
    {
        if (_isShow)
        {
            _uiManager.ShowPanels();
        }
        else
        {
            _uiManager.HidePanels();
        }
        NotifyComplete();
    }

    #endregion
}
