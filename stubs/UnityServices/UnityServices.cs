// Stand-in for Unity Gaming Services (Core and Analytics): logs what the analytics service is sent and keeps it in memory; sends nothing.
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace Unity.Services.Core
{
	public static class UnityServices
	{
		public static Task InitializeAsync()
		{
			Debug.Log("[UnityServices] Initialize");
			return Task.CompletedTask;
		}
	}
}

namespace Unity.Services.Analytics
{
	public class AnalyticsService
	{
		public static AnalyticsService Instance { get; } = new AnalyticsService();

		/// <summary>Stand-in only: whether data collection is on.</summary>
		public bool IsCollecting { get; private set; }

		/// <summary>Stand-in only: whether deletion of the collected data was requested.</summary>
		public bool IsDeletionRequested { get; private set; }

		/// <summary>Stand-in only: the custom events recorded while collecting, in order.</summary>
		public readonly List<(string EventName, IDictionary<string, object> Parameters)> Events = new List<(string, IDictionary<string, object>)>();

		public void StartDataCollection()
		{
			IsCollecting = true;
			Debug.Log("[UnityAnalytics] Data collection started");
		}

		public void StopDataCollection()
		{
			IsCollecting = false;
			Debug.Log("[UnityAnalytics] Data collection stopped");
		}

		public void RequestDataDeletion()
		{
			IsDeletionRequested = true;
			Debug.Log("[UnityAnalytics] Data deletion requested");
		}

		public void CustomData(string eventName, IDictionary<string, object> eventParams)
		{
			if (!IsCollecting)
			{
				return;
			}

			Events.Add((eventName, eventParams));
			Debug.Log($"[UnityAnalytics] {eventName}: {string.Join(", ", eventParams)}");
		}
	}
}
