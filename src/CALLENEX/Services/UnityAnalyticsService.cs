/*
 * Wraps Unity Gaming Services analytics. Init starts the services and data collection when the
 * user has enabled analytics. Quest start and completion are sent as custom events named
 * questStart and questComplete, each with a quest_id parameter. Calls made before initialization
 * finishes are ignored.
 */
using System;
using System.Collections.Generic;
using Unity.Services.Analytics;
using Unity.Services.Core;
using UnityEngine;

namespace CALLENEX.Services
{
    public class UnityAnalyticsService : BaseService, IAnalyticsService
    {
        /// <summary>
        /// Because this is async void, callers such as AnalyticsManager can't await it. It returns
        /// at the first await, and IsInitialized turns true only after InitializeAsync completes.
        /// </summary>
        public async void Init()
        {
            if (IsInitialized)
            {
                return;
            }

            if (!IsAnalyticsEnabledByUser) return;

            try
            {
                // Data collection can start only once the services are initialized.
                await UnityServices.InitializeAsync();
                AnalyticsService.Instance.StartDataCollection();

                IsInitialized = true;
            }
            catch (Exception ex)
            {
                Debug.LogError($"[CALLENEX] Service.UnityAnalytics not initialized. Exception: {ex}");
                IsInitialized = false;
            }
        }

        public void OptOut()
        {
            if (!IsInitialized) return;

            // Stops collection and asks the service to delete the collected data. IsInitialized
            // stays true.
            AnalyticsService.Instance.StopDataCollection();
            AnalyticsService.Instance.RequestDataDeletion();
        }

        public void StartQuest(string questName)
        {
            if (!IsInitialized) return;

            var questInfo = new Dictionary<string, object>
            {
                { "quest_id", questName }
            };

            AnalyticsService.Instance.CustomData("questStart", questInfo);
        }

        public void CompleteQuest(string questName)
        {
            if (!IsInitialized) return;

            var questInfo = new Dictionary<string, object>
            {
                { "quest_id", questName }
            };

            AnalyticsService.Instance.CustomData("questComplete", questInfo);
        }
    }
}
