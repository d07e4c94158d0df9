/*
 * Completes one frame after starting, by yielding null once in a coroutine on the shared runner.
 */
using System.Collections;

namespace Tokyo.Command
{
    public class WaitNextFrameCommand : BaseCommand
    {
        protected override void ExecInternal() => TokyoRunner.Instance.StartCoroutine(WaitFrame());

        private IEnumerator WaitFrame()
        {
            yield return null;
            NotifyComplete();
        }
    }
}
