/*
 * Executes every added command at once with one shared completion handler; _running holds the ones
 * of this run still unfinished, and emptying it completes the whole.
 */
using System.Collections.Generic;

namespace Tokyo.Command
{
    /// <summary>Starts all its commands at once and completes when the last of them does.</summary>
    public class ParallelCommand : BaseCommand
    {
        private readonly List<ICommand> _commands = new List<ICommand>();
        private readonly List<ICommand> _running = new List<ICommand>();

        public void Add(ICommand command) => _commands.Add(command);

        protected override void ExecInternal()
        {
            _running.AddRange(_commands);
            // With no commands, the run completes at once.
            if (_running.Count == 0)
            {
                NotifyComplete();
                return;
            }

            foreach (ICommand command in _commands)
            {
                command.AddCompleteHandler(OnCommandComplete);
                command.Execute();
            }
        }

        protected override void TerminateInternal()
        {
            // Copied and cleared before terminating, so completions fired by the children find
            // nothing to remove and cannot complete the parent twice.
            var running = new List<ICommand>(_running);
            _running.Clear();
            running.ForEach(command => command.TerminateCommand());
        }

        private void OnCommandComplete(ICommand command)
        {
            if (_running.Remove(command) && _running.Count == 0)
            {
                NotifyComplete();
            }
        }
    }
}
