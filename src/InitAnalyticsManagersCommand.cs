/*
 * Initialises analytics, and then the crash handler with its Backtrace configuration, only when
 * the environment flag and the data-sharing setting allow it. The command completes synchronously
 * in both cases, so a queue moves on at once.
 */
using Backtrace.Unity.Model;
using CALLENEX.Services;
using Tokyo.Command;

public class InitAnalyticsManagersCommand : BaseCommand
{
    private readonly AnalyticsManager _analyticsManager;
    private readonly CrashHandlerManager _crashHandlerManager;
    private readonly BacktraceConfiguration _backtraceConfig;

    public InitAnalyticsManagersCommand(AnalyticsManager analyticsManager, CrashHandlerManager crashHandlerManager, BacktraceConfiguration backtraceConfig)
    {
        _analyticsManager = analyticsManager;
        _crashHandlerManager = crashHandlerManager;
        _backtraceConfig = backtraceConfig;
    }

    protected override void ExecInternal()
    {
        // Runs only once the consent prompt has been answered and SharingData is 0.
        if (EnvConfig.HasPP(EnvConfig.ENABLE_ANALYTICS_PP) && DataManager.Settings.SharingData.Value == 0)
        {
            // The setting is read at execution, not at construction, so a change made before this
            // command runs is honoured.
            _analyticsManager.Init();
            _crashHandlerManager.Init(_backtraceConfig);
            NotifyComplete();
        }
        else
        {
            NotifyComplete();
        }
    }
}
