/*
 * Sets InputManager's input block to the flag given at construction, then completes at once.
 */
using CALLENEX.Input;
using Tokyo.Command;

public class SetInputBlockCommand : BaseCommand
{
    private readonly bool _isBlocked;

    public SetInputBlockCommand(bool isBlocked)
    {
        _isBlocked = isBlocked;
    }

    protected override void ExecInternal()
    {
        InputManager.BlockInput(_isBlocked);
        NotifyComplete();
    }
}
