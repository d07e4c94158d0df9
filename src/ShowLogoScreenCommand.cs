/*
 * Shows the publisher or developer logo screen, depending on the constructor flag. It fades from 1
 * to 0 over half a second, holds for 2.5 seconds and fades back to 1, so the sequence lasts 3.5
 * seconds. The screen is turned on before the first fade and off only after the last one, and then
 * the command completes.
 */
using Tokyo.Command;
using Tokyo.Fader;

public class ShowLogoScreenCommand : BaseCommand
{
    private readonly UIManager _uiManager;
    private readonly bool _isPublisher;

    public ShowLogoScreenCommand(UIManager uiManager, bool isPublisher)
    {
        _uiManager = uiManager;
        _isPublisher = isPublisher;
    }

    protected override void ExecInternal()
    {
        SetActiveScreen(true);

        var queueCommand = new QueueCommand();
        queueCommand.Add(new TokyoFadeCommand(new FadeConfig(1, 0, 0.5f) {FaderColor = ColorHelper.GridBackgroundColor}));
        queueCommand.Add(new DelayCommand(2.5f));
        queueCommand.Add(new TokyoFadeCommand(new FadeConfig(0, 1, 0.5f) {FaderColor = ColorHelper.GridBackgroundColor}));

        queueCommand.AddCompleteHandler(_ =>
        {
            SetActiveScreen(false);
            NotifyComplete();
        });

        queueCommand.Execute();
    }

    private void SetActiveScreen(bool isShow)
    {
        if (_isPublisher)
        {
            _uiManager.ShowPublisherLogoScreen(isShow);
        }
        else
        {
            _uiManager.ShowDeveloperLogoScreen(isShow);
        }
    }
}
