/*
 * Wraps an Action as a command: it invokes the action if it is not null, then completes
 * immediately.
 */
using System;
using Tokyo.Command;

public class CallbackCommand : BaseCommand
{
    private Action Callback;

    public CallbackCommand(Action callback)
    {
        Callback = callback;
    }

    protected override void ExecInternal()
    {
        Callback?.Invoke();
        NotifyComplete();
    }
}
