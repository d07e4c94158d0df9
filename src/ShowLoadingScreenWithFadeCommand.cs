/*
 * Hides the loading-screen switch behind a fade in the grid background colour. It fades from 0 to
 * 1 over a quarter second, switches the screen, then fades back over a quarter second. The command
 * completes only after the whole queue finishes.
 */
using Tokyo.Command;
using Tokyo.Fader;

public class ShowLoadingScreenWithFadeCommand : BaseCommand
{
    private readonly UIManager _uiManager;
    private readonly bool _isShow;

    public ShowLoadingScreenWithFadeCommand(UIManager uiManager, bool isEnable)
    {
        _uiManager = uiManager;
        _isShow = isEnable;
    }

    protected override void ExecInternal()
    {
        var queueCommand = new QueueCommand();
        queueCommand.Add(new TokyoFadeCommand(new FadeConfig(0, 1, 0.25f) {FaderColor = ColorHelper.GridBackgroundColor}));
        queueCommand.Add(new ShowLoadingScreenCommand(_uiManager, _isShow));
        queueCommand.Add(new TokyoFadeCommand(new FadeConfig(1, 0, 0.25f) {FaderColor = ColorHelper.GridBackgroundColor}));

        queueCommand.AddCompleteHandler(_ => { NotifyComplete(); });

        queueCommand.Execute();
    }
}
