// Stand-in for the Backtrace crash reporter for Unity: Initialize is logged and remembered; nothing is sent.
using Backtrace.Unity.Model;
using UnityEngine;

namespace Backtrace.Unity.Model
{
	public class BacktraceConfiguration : ScriptableObject
	{
	}
}

namespace Backtrace.Unity
{
	public class BacktraceClient
	{
		/// <summary>Stand-in only: the client started by Initialize, null until then.</summary>
		public static BacktraceClient Instance { get; private set; }

		public BacktraceConfiguration Configuration { get; private set; }

		public static BacktraceClient Initialize(BacktraceConfiguration configuration)
		{
			Instance = new BacktraceClient { Configuration = configuration };
			Debug.Log("[Backtrace] Initialize");
			return Instance;
		}
	}
}
