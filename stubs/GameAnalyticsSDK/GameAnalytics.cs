// Stand-in for the GameAnalytics SDK: logs the events it is sent and keeps them in memory; sends nothing.
using System.Collections.Generic;
using UnityEngine;

namespace GameAnalyticsSDK
{
	public enum GAProgressionStatus
	{
		Undefined = 0,
		Start = 1,
		Complete = 2,
		Fail = 3,
	}

	public class Settings
	{
		public List<string> Build = new List<string> { "0.1" };
	}

	public static class GameAnalytics
	{
		public static Settings SettingsGA { get; } = new Settings();

		/// <summary>Stand-in only: whether Initialize has run.</summary>
		public static bool IsInitialized { get; private set; }

		/// <summary>Stand-in only: whether events are submitted.</summary>
		public static bool IsEventSubmissionEnabled { get; private set; } = true;

		/// <summary>
		/// Stand-in only: the progression events submitted, in order.
		/// </summary>
		public static readonly List<(GAProgressionStatus Status, string Progression)> ProgressionEvents = new List<(GAProgressionStatus, string)>();

		public static void Initialize()
		{
			IsInitialized = true;
			Debug.Log($"[GameAnalytics] Initialize, build {SettingsGA.Build[0]}");
		}

		public static void SetEnabledEventSubmission(bool flag)
		{
			IsEventSubmissionEnabled = flag;
			Debug.Log($"[GameAnalytics] Event submission {(flag ? "enabled" : "disabled")}");
		}

		/// <summary>
		/// Kept only while initialized with submission enabled, as the SDK would send it.
		/// </summary>
		public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01)
		{
			if (!IsInitialized || !IsEventSubmissionEnabled)
			{
				return;
			}

			ProgressionEvents.Add((progressionStatus, progression01));
			Debug.Log($"[GameAnalytics] Progression {progressionStatus}: {progression01}");
		}
	}
}
