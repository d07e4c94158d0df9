using System.Collections.Generic;

namespace Tokyo.Command
{
    /// <summary>
    /// Runs its commands one after another and completes after the last. Commands may be added
    /// while it runs; once it has completed or been terminated it can be filled and run again.
    /// </summary>
    public class QueueCommand : BaseCommand
    {
        // The running command stays first until it completes.
        private readonly List<ICommand> _commands = new List<ICommand>();
        private ICommand _current;

        public void Add(ICommand command) => _commands.Add(command);

        /// <summary>The commands not yet completed, the running one first.</summary>
        public List<ICommand> GetCommandsList() => new List<ICommand>(_commands);

        protected override void ExecInternal() => RunNext();

        protected override void TerminateInternal()
        {
            ICommand current = _current;
            _current = null;
            _commands.Clear();
            current?.TerminateCommand();
        }

        private void RunNext()
        {
            if (_commands.Count == 0)
            {
                _current = null;
                NotifyComplete();
                return;
            }

            ICommand command = _commands[0];
            _current = command;
            command.AddCompleteHandler(OnCommandComplete);
            command.Execute();
        }

        private void OnCommandComplete(ICommand command)
        {
            // A command terminated along with the queue, or one left from an earlier run, is not
            // followed up.
            if (command != _current)
            {
                return;
            }

            _commands.RemoveAt(0);
            RunNext();
        }
    }
}
