using System;

namespace Tokyo.Command
{
    /// <summary>
    /// A step that runs from Execute until it calls NotifyComplete or is terminated. Either way the
    /// complete handlers run once per run; a completion arriving after that is ignored.
    /// </summary>
    public abstract class BaseCommand : ICommand
    {
        private Action<ICommand> _onComplete;
        private bool _isRunning;

        public bool Terminated { get; private set; }

        public void Execute()
        {
            Terminated = false;
            _isRunning = true;
            ExecInternal();
        }

        public void NotifyComplete()
        {
            if (!_isRunning)
            {
                return;
            }

            _isRunning = false;
            _onComplete?.Invoke(this);
        }

        /// <summary>
        /// Stops a running command: Terminated is set before its handlers run. Does nothing when the
        /// command is not running.
        /// </summary>
        public void TerminateCommand()
        {
            if (!_isRunning)
            {
                return;
            }

            _isRunning = false;
            Terminated = true;
            TerminateInternal();
            _onComplete?.Invoke(this);
        }

        public void AddCompleteHandler(Action<ICommand> handler) => _onComplete += handler;

        protected abstract void ExecInternal();

        /// <summary>Stops whatever the command started; called before the complete handlers.</summary>
        protected virtual void TerminateInternal()
        {
        }
    }
}
