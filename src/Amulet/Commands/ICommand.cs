/*
 * Contract for a command that runs with Execute, can be stopped with TerminateCommand, reports
 * Completed and Terminated, and keeps handlers taking an ICommand.
 */
using System;

namespace Amulet.Commands
{
    public interface ICommand
    {
        bool Completed { get; }
        bool Terminated { get; }

        void AddCompleteHandler(Action<ICommand> completeHandler);
        void RemoveCompleteHandler(Action<ICommand> completeHandler);

        void Execute();
        void TerminateCommand();
    }
}
