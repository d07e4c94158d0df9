/*
 * Sets GraphManager's change lock to the flag given at construction, then completes at once.
 */
using CALLENEX;
using Tokyo.Command;

public class SetGraphLockCommand : BaseCommand
{
    private readonly bool _isBlocked;

    public SetGraphLockCommand(bool isBlocked)
    {
        _isBlocked = isBlocked;
    }

    protected override void ExecInternal()
    {
        GraphManager.LockChanges(_isBlocked);
        NotifyComplete();
    }
}
