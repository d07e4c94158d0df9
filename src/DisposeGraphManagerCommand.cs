/*
 * Disposes the GraphManager singleton instance, then completes the command at once.
 */
using Tokyo.Command;

public class DisposeGraphManagerCommand : BaseCommand
{
    protected override void ExecInternal()
    {
        GraphManager.Instance().Dispose();

        NotifyComplete();
    }
}
