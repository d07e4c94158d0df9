namespace Tokyo.Command
{
    /// <summary>Completes after a delay in game time, or in real time when isIgnoreTimescale is set.</summary>
    public class DelayCommand : BaseCommand
    {
        private readonly float _delay;
        private readonly bool _isIgnoreTimescale;
        private TokyoLerp _lerp;

        public DelayCommand(float delay, bool isIgnoreTimescale = false)
        {
            _delay = delay;
            _isIgnoreTimescale = isIgnoreTimescale;
        }

        protected override void ExecInternal()
        {
            _lerp = new TokyoLerp(_delay, isIgnoreTimescale: _isIgnoreTimescale);
            _lerp.OnLerpEnd += _ => NotifyComplete();
        }

        protected override void TerminateInternal() => _lerp?.Stop();
    }
}
