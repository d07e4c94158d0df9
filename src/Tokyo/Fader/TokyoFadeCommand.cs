using Tokyo.Command;

namespace Tokyo.Fader
{
    /// <summary>
    /// Sets the overlay to the config's colour and fades its alpha from From to To, then completes.
    /// Fades run in real time, so a fade started while the game is paused still finishes.
    /// </summary>
    public class TokyoFadeCommand : BaseCommand
    {
        private readonly FadeConfig _config;
        private TokyoLerp _lerp;

        public TokyoFadeCommand(FadeConfig config)
        {
            _config = config;
        }

        protected override void ExecInternal()
        {
            TokyoFader fader = TokyoFader.Instance();
            fader.SetFade(_config.FaderColor, _config.From);

            _lerp = new TokyoLerp(_config.From, _config.To, _config.Duration, isIgnoreTimescale: true);
            _lerp.OnLerpUpdate += lrp => fader.SetFade(_config.FaderColor, lrp.Value);
            _lerp.OnLerpEnd += _ => NotifyComplete();
        }

        protected override void TerminateInternal() => _lerp?.Stop();
    }
}
