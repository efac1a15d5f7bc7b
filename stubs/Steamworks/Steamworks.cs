// Stand-in for Steamworks.NET (the Steam client API), written for this project so its scripts run
// without Steam. Stats and achievements live in memory; requests queue their results, and
// SteamAPI.RunCallbacks() hands them to every callback registered for that result type. Every
// request fails (returns false) while SteamManager.Initialized is false.
using System;
using System.Collections.Generic;

namespace Steamworks {

	public struct AppId_t {
		public uint m_AppId;
		public AppId_t(uint value) { m_AppId = value; }
	}

	public struct CGameID {
		public ulong m_GameID;
		public CGameID(AppId_t nAppID) { m_GameID = nAppID.m_AppId; }
		public static explicit operator ulong(CGameID g) { return g.m_GameID; }
	}

	public enum EResult {
		k_EResultOK = 1,
		k_EResultFail = 2,
		k_EResultInvalidParam = 8,
	}

	public struct UserStatsReceived_t {
		public ulong m_nGameID;
		public EResult m_eResult;
	}

	public struct UserStatsStored_t {
		public ulong m_nGameID;
		public EResult m_eResult;
	}

	public struct UserAchievementStored_t {
		public ulong m_nGameID;
		public string m_rgchAchievementName;
		/// <summary>0 with m_nMaxProgress 0 means the achievement was unlocked.</summary>
		public uint m_nCurProgress;
		public uint m_nMaxProgress;
	}

	/// <summary>A registration for results of type T; it stays registered until SteamUserStats.Reset.</summary>
	public sealed class Callback<T> {
		public delegate void DispatchDelegate(T param);

		static readonly List<Callback<T>> registered = new List<Callback<T>>();
		readonly DispatchDelegate func;

		static Callback() { SteamAPI.resets.Add(registered.Clear); }
		Callback(DispatchDelegate func) { this.func = func; }

		public static Callback<T> Create(DispatchDelegate func) {
			var callback = new Callback<T>(func);
			registered.Add(callback);
			return callback;
		}

		internal static void Dispatch(T param) {
			foreach (Callback<T> callback in registered.ToArray()) callback.func(param);
		}
	}

	public static class SteamAPI {
		static readonly Queue<Action> pending = new Queue<Action>();
		internal static readonly List<Action> resets = new List<Action>();

		internal static void Queue<T>(T result) { pending.Enqueue(() => Callback<T>.Dispatch(result)); }

		/// <summary>Delivers the results queued before this call, in order.</summary>
		public static void RunCallbacks() {
			for (int n = pending.Count; n > 0; n--) pending.Dequeue()();
		}

		internal static void Reset() {
			pending.Clear();
			foreach (Action reset in resets.ToArray()) reset();
		}
	}

	public static class SteamUtils {
		internal const uint AppId = 480;
		public static AppId_t GetAppID() { return new AppId_t(AppId); }
	}

	public static class SteamUserStats {
		static readonly Dictionary<string, int> stats = new Dictionary<string, int>();
		static readonly HashSet<string> achieved = new HashSet<string>();
		static readonly List<string> unstored = new List<string>();

		static bool Ready { get { return global::SteamManager.Initialized; } }
		static ulong GameID { get { return (ulong) new CGameID(SteamUtils.GetAppID()); } }

		/// <summary>Host-facing: forgets every stat, achievement, queued result and callback registration.</summary>
		public static void Reset() {
			stats.Clear();
			achieved.Clear();
			unstored.Clear();
			SteamAPI.Reset();
		}

		/// <summary>Queues a UserStatsReceived_t (OK, this app's game id).</summary>
		public static bool RequestCurrentStats() {
			if (!Ready) return false;
			SteamAPI.Queue(new UserStatsReceived_t { m_nGameID = GameID, m_eResult = EResult.k_EResultOK });
			return true;
		}

		/// <summary>Every name is a known stat; one never set reads 0.</summary>
		public static bool GetStat(string pchName, out int pData) {
			pData = 0;
			if (!Ready || pchName == null) return false;
			stats.TryGetValue(pchName, out pData);
			return true;
		}

		public static bool SetStat(string pchName, int nData) {
			if (!Ready || pchName == null) return false;
			stats[pchName] = nData;
			return true;
		}

		/// <summary>Every name is a known achievement; one never set reads not achieved.</summary>
		public static bool GetAchievement(string pchName, out bool pbAchieved) {
			pbAchieved = false;
			if (!Ready || pchName == null) return false;
			pbAchieved = achieved.Contains(pchName);
			return true;
		}

		public static bool SetAchievement(string pchName) {
			if (!Ready || pchName == null) return false;
			if (achieved.Add(pchName)) unstored.Add(pchName);
			return true;
		}

		/// <summary>"name" answers the achievement's own name; every other key answers "".</summary>
		public static string GetAchievementDisplayAttribute(string pchName, string pchKey) {
			if (!Ready || pchName == null) return "";
			return pchKey == "name" ? pchName : "";
		}

		/// <summary>Queues a UserStatsStored_t, then a UserAchievementStored_t for each achievement set since the last store.</summary>
		public static bool StoreStats() {
			if (!Ready) return false;
			ulong game = GameID;
			SteamAPI.Queue(new UserStatsStored_t { m_nGameID = game, m_eResult = EResult.k_EResultOK });
			foreach (string name in unstored) {
				SteamAPI.Queue(new UserAchievementStored_t { m_nGameID = game, m_rgchAchievementName = name });
			}
			unstored.Clear();
			return true;
		}
	}
}
