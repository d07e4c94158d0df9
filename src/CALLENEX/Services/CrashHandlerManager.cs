/*
 * Starts the Backtrace crash reporter with the given configuration, but only when the user has
 * enabled analytics.
 */
using System;
using Backtrace.Unity;
using Backtrace.Unity.Model;
using UnityEngine;

namespace CALLENEX.Services
{
    public class CrashHandlerManager : BaseService, IMPTService
    {
        private BacktraceConfiguration _config;

        public CrashHandlerManager Init(BacktraceConfiguration config)
        {
            if (IsInitialized)
            {
                return this;
            }

            _config = config;

            if (!IsAnalyticsEnabledByUser) return this;

            try
            {
                BacktraceClient.Initialize(_config);
                IsInitialized = true;
            }
            catch (Exception ex)
            {
                Debug.LogError($"[CALLENEX] Backtrace not initialized. Exception: {ex}");
                // Stays false on failure or when analytics is disabled, so a later Init call tries
                // again.
                IsInitialized = false;
            }

            return this;
        }
    }
}
