/*
 * Starts music on the AudioManager from the service locator, then completes immediately.
 */
using CALLENEX.Audio;
using Tokyo.Command;

public class PlayMusicCommand : BaseCommand
{
    protected override void ExecInternal()
    {
        ServiceLocator.Current.Get<AudioManager>().PlayMusic();
        NotifyComplete();
    }
}
