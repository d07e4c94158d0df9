// Stand-in for Unity Gaming Services (Core and Analytics): logs what the analytics service is sent and keeps it in memory; sends nothing.
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace Unity.Services.Core
{
	public enum ServicesInitializationState
	{
		Uninitialized,
		Initializing,
		Initialized,
	}

	public class ServicesInitializationException : System.Exception
	{
		public ServicesInitializationException(string message) : base(message) { }
	}

	public static class UnityServices
	{
		public static ServicesInitializationState State { get; private set; }

		/// <summary>Initialization takes its time: the task completes after the next frame's Update.</summary>
		public static Task InitializeAsync()
		{
			if (State == ServicesInitializationState.Initialized)
			{
				return Task.CompletedTask;
			}

			Debug.Log("[UnityServices] Initialize");
			State = ServicesInitializationState.Initializing;
			var initialized = new TaskCompletionSource<bool>();
			System.Action complete = null;
			complete = () =>
			{
				EngineLoop.AfterUpdate -= complete;
				State = ServicesInitializationState.Initialized;
				initialized.SetResult(true);
			};
			EngineLoop.AfterUpdate += complete;
			return initialized.Task;
		}
	}
}

namespace Unity.Services.Analytics
{
	public class AnalyticsService
	{
		/// <summary>As the service does, its calls throw until Unity Services are initialized.</summary>
		static void CheckInitialized()
		{
			if (Unity.Services.Core.UnityServices.State != Unity.Services.Core.ServicesInitializationState.Initialized)
			{
				throw new Unity.Services.Core.ServicesInitializationException("Unity Services have not been initialized: await UnityServices.InitializeAsync() first.");
			}
		}

		public static AnalyticsService Instance { get; } = new AnalyticsService();

		/// <summary>Stand-in only: whether data collection is on.</summary>
		public bool IsCollecting { get; private set; }

		/// <summary>Stand-in only: whether deletion of the collected data was requested.</summary>
		public bool IsDeletionRequested { get; private set; }

		/// <summary>Stand-in only: the custom events recorded while collecting, in order.</summary>
		public readonly List<(string EventName, IDictionary<string, object> Parameters)> Events = new List<(string, IDictionary<string, object>)>();

		public void StartDataCollection()
		{
			CheckInitialized();
			IsCollecting = true;
			Debug.Log("[UnityAnalytics] Data collection started");
		}

		public void StopDataCollection()
		{
			CheckInitialized();
			IsCollecting = false;
			Debug.Log("[UnityAnalytics] Data collection stopped");
		}

		public void RequestDataDeletion()
		{
			CheckInitialized();
			IsDeletionRequested = true;
			Debug.Log("[UnityAnalytics] Data deletion requested");
		}

		public void CustomData(string eventName, IDictionary<string, object> eventParams)
		{
			CheckInitialized();
			if (!IsCollecting)
			{
				return;
			}

			Events.Add((eventName, eventParams));
			Debug.Log($"[UnityAnalytics] {eventName}: {string.Join(", ", eventParams)}");
		}
	}
}
