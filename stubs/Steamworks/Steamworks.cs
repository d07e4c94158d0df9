// Stand-in for Steamworks.NET: plays a Steam client on which this app is not owned unless a test says so; stats and achievements are kept in memory for the run.
using System;
using System.Collections.Generic;

namespace Steamworks
{
	public struct AppId_t
	{
		public uint m_AppId;

		public AppId_t(uint value)
		{
			m_AppId = value;
		}
	}

	public struct CGameID
	{
		private readonly ulong _gameID;

		public CGameID(AppId_t nAppID)
		{
			_gameID = nAppID.m_AppId;
		}

		public static explicit operator ulong(CGameID that) => that._gameID;
	}

	public enum EResult
	{
		k_EResultOK = 1,
	}

	public struct UserStatsReceived_t
	{
		public ulong m_nGameID;
		public EResult m_eResult;
	}

	public static class Packsize
	{
		public static bool Test() => true;
	}

	public static class DllCheck
	{
		public static bool Test() => true;
	}

	public static class SteamAPI
	{
		internal static AppId_t AppId;
		internal static bool IsRunning;
		internal static readonly Queue<Action> Pending = new Queue<Action>();

		/// <summary>
		/// Stand-in only: whether the signed-in user owns this app. Only a test's own call sets it;
		/// EngineLoop.Reset clears it.
		/// </summary>
		public static bool IsAppOwned;

		/// <summary>
		/// The client has launched this very app, so no restart is needed.
		/// </summary>
		public static bool RestartAppIfNecessary(AppId_t unOwnAppID)
		{
			AppId = unOwnAppID;
			return false;
		}

		/// <summary>
		/// Fails, as the client's does, when the user has no licence for the app.
		/// </summary>
		public static bool Init()
		{
			IsRunning = IsAppOwned;
			return IsRunning;
		}

		public static void Shutdown()
		{
			IsRunning = false;
			Pending.Clear();
		}

		/// <summary>
		/// Delivers the results queued since the last call to the registered callbacks.
		/// </summary>
		public static void RunCallbacks()
		{
			while (Pending.Count > 0)
			{
				Pending.Dequeue()();
			}
		}
	}

	public static class SteamUtils
	{
		public static AppId_t GetAppID() => SteamAPI.AppId;
	}

	public static class SteamUserStats
	{
		/// <summary>
		/// Stand-in only: the achievements unlocked in this run, readable (and clearable) by a run.
		/// </summary>
		public static readonly HashSet<string> UnlockedAchievements = new HashSet<string>();

		/// <summary>
		/// Queues the stats result for the next RunCallbacks; false while the client is not running.
		/// </summary>
		public static bool RequestCurrentStats()
		{
			if (!SteamAPI.IsRunning)
			{
				return false;
			}

			var result = new UserStatsReceived_t { m_nGameID = (ulong)new CGameID(SteamAPI.AppId), m_eResult = EResult.k_EResultOK };
			SteamAPI.Pending.Enqueue(() => Callback<UserStatsReceived_t>.Dispatch(result));
			return true;
		}

		public static bool GetAchievement(string pchName, out bool pbAchieved)
		{
			pbAchieved = UnlockedAchievements.Contains(pchName);
			return SteamAPI.IsRunning;
		}

		public static bool SetAchievement(string pchName)
		{
			if (!SteamAPI.IsRunning)
			{
				return false;
			}

			UnlockedAchievements.Add(pchName);
			return true;
		}

		public static bool StoreStats() => SteamAPI.IsRunning;
	}

	public sealed class Callback<T> where T : struct
	{
		public delegate void DispatchDelegate(T param);

		private static readonly List<Callback<T>> Registered = new List<Callback<T>>();

		private readonly DispatchDelegate _func;

		private Callback(DispatchDelegate func)
		{
			_func = func;
		}

		public static Callback<T> Create(DispatchDelegate func)
		{
			var callback = new Callback<T>(func);
			Registered.Add(callback);
			return callback;
		}

		internal static void Dispatch(T param)
		{
			foreach (var callback in Registered.ToArray())
			{
				callback._func(param);
			}
		}
	}
}
