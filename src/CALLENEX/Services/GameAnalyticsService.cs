/*
 * Wraps the GameAnalytics SDK behind the analytics service interface. Init starts it once when the
 * user has enabled analytics, and quest start and completion become progression events. Every call
 * is ignored until Init has succeeded.
 */
using System;
using GameAnalyticsSDK;
using UnityEngine;

namespace CALLENEX.Services
{
    public class GameAnalyticsService : BaseService, IAnalyticsService
    {
        public void Init()
        {
            if (IsInitialized)
            {
                return;
            }

            if (!IsAnalyticsEnabledByUser) return;

            try
            {
                // The first entry of the SDK's Build setting is set to the app version before
                // Initialize.
                GameAnalytics.SettingsGA.Build[0] = Application.version;
                GameAnalytics.SetEnabledEventSubmission(true);
                GameAnalytics.Initialize();
                IsInitialized = true;
            }
            catch (Exception ex)
            {
                Debug.LogError($"[CALLENEX] Service.GameAnalytics not initialized. Exception: {ex}");
                IsInitialized = false;
            }
        }

        public void OptOut()
        {
            if (!IsInitialized) return;

            // This only stops event submission. IsInitialized stays true, so quest calls still
            // reach the SDK.
            GameAnalytics.SetEnabledEventSubmission(false);
        }

        public void StartQuest(string questName)
        {
            if (!IsInitialized) return;

            GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, questName);
        }

        public void CompleteQuest(string questName)
        {
            if (!IsInitialized) return;

            GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, questName);
        }
    }
}
