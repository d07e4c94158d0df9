namespace CALLENEX.Services
{
    // GOOD PRACTICE: This is a base service class. In case you want to add a new service, you should inherit from this class to validate analytics is enabled.
    public class BaseService
    {
        public bool IsInitialized { get; protected set; }
        
        /// <summary>
        /// Consent requires the key to exist and SharingData.Value to equal 0.
        /// </summary>
        protected bool IsAnalyticsEnabledByUser => EnvConfig.HasPP(EnvConfig.ENABLE_ANALYTICS_PP) && DataManager.Settings.SharingData.Value == 0;
    }
}
