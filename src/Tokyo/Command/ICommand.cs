using System;

namespace Tokyo.Command
{
    public interface ICommand
    {
        /// <summary>True when the last run was cut short by TerminateCommand.</summary>
        bool Terminated { get; }

        void Execute();

        void TerminateCommand();

        /// <summary>Called once at the end of each run, whether completed or terminated.</summary>
        void AddCompleteHandler(Action<ICommand> handler);
    }
}
