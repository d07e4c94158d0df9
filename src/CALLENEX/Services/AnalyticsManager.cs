/*
 * Passes quest progress and opt-out calls on to the GameAnalytics and Unity Analytics services.
 * Init creates and initializes both only when the user has enabled analytics; otherwise the list
 * stays empty and later calls do nothing. Each service checks its own initialization flag, so one
 * that failed to start ignores the calls.
 */
using System.Collections.Generic;

namespace CALLENEX.Services
{
    // GOOD PRACTICE: In case you want to add a new analytics service, you should implement new service from IAnalyticsService and add it to _services list
    public class AnalyticsManager : BaseService, IMPTService
    {
        private readonly List<IAnalyticsService> _services = new();

        public AnalyticsManager Init()
        {
            if (IsInitialized) return this;

            if (!IsAnalyticsEnabledByUser) return this;

            _services.Add(new GameAnalyticsService());
            _services.Add(new UnityAnalyticsService());

            foreach (IAnalyticsService service in _services)
            {
                service.Init();
            }

            // This is set even if a service failed, since each service guards itself. A first Init
            // with analytics disabled leaves it false, so Init can run again.
            IsInitialized = true;
            return this;
        }

        public void OptOut()
        {
            foreach (IAnalyticsService service in _services)
            {
                service.OptOut();
            }
        }

        public void StartQuest(string questName)
        {
            foreach (IAnalyticsService service in _services)
            {
                service.StartQuest(questName);
            }
        }

        public void CompleteQuest(string questName)
        {
            foreach (IAnalyticsService service in _services)
            {
                service.CompleteQuest(questName);
            }
        }
    }
}
