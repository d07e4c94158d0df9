/*
 * Shows or hides the loading screen through UIManager, according to the constructor flag, and
 * completes in the same call with no fade.
 */
using Tokyo.Command;

public class ShowLoadingScreenCommand : BaseCommand
{
    private readonly bool _isShow;
    private readonly UIManager _uiManager;

    public ShowLoadingScreenCommand(UIManager uiManager, bool isShow)
    {
        _uiManager = uiManager;
        _isShow = isShow;
    }

    protected override void ExecInternal()
    {
        _uiManager.ShowLoadingScreen(_isShow);
        NotifyComplete();
    }
}
