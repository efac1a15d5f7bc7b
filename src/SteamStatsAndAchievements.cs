using UnityEngine;
using Steamworks;

using HutongGames.PlayMaker;

/// <summary>
/// Lives across scene loads and keeps one int flag per level, story step and tip. Once Steam's
/// stats have arrived, each nonzero flag unlocks its matching achievement and the flags are written
/// back.
/// </summary>
class SteamStatsAndAchievements : MonoBehaviour {
	/// <summary>
	/// Each member's ToString() is the API name passed to SetAchievement and GetAchievement, so
	/// renaming a member changes which Steam achievement it addresses.
	/// </summary>
	private enum Achievement : int {
		ACH_LVL00,
		ACH_LVL01,
		ACH_LVL02,
		ACH_LVL03,
		ACH_LVL04,
		ACH_LVL05,
		ACH_LVL06,
		ACH_DIVA01,
		ACH_DIVA02,
		ACH_DIVA03,
		ACH_DIVA04,
		ACH_DIVA05,
		ACH_DIVAALL,
		ACH_TIPSALL,
	};

	//-----------------------------------------------------------------------------
	// Purpose: encapsulates all the states that we track per achievement
	private class Achievement_t {
		public Achievement m_eAchievementID;
		public string m_strName;
		public string m_strDescription;
		public bool m_bAchieved;
		
		/// <summary>
		/// Creates an Achievement. You must also mirror the data provided here in https://partner.steamgames.com/apps/achievements/yourappid
		/// </summary>
		/// <param name="achievementID">The "API Name Progress Stat" used to uniquely identify the achievement.</param>
		/// <param name="name">The "Display Name" that will be shown to players in game and on the Steam Community.</param>
		/// <param name="desc">The "Description" that will also be shown to players in game and on the Steam Community.</param>
		public Achievement_t(Achievement achievementID, string name, string desc) {
			m_eAchievementID = achievementID;
			m_strName = name;
			m_strDescription = desc;
			m_bAchieved = false;
		}
	}
	
	//-----------------------------------------------------------------------------
	// Purpose: Our GameID
	private CGameID m_GameID;
	
	//-----------------------------------------------------------------------------
	// Purpose: Unlockable Achievements
	private Achievement_t[] m_Achievements = new Achievement_t[] {
		new Achievement_t(Achievement.ACH_LVL00, "Dream", ""),
		new Achievement_t(Achievement.ACH_LVL01, "Cave", ""),
		new Achievement_t(Achievement.ACH_LVL02, "Ruins", ""),
		new Achievement_t(Achievement.ACH_LVL03, "Forest", ""),
		new Achievement_t(Achievement.ACH_LVL04, "Cemitery", ""),
		new Achievement_t(Achievement.ACH_LVL05, "Desert", ""),
		new Achievement_t(Achievement.ACH_LVL06, "Void", ""),
		new Achievement_t(Achievement.ACH_DIVA01, "Meeting the Doctor", ""),
		new Achievement_t(Achievement.ACH_DIVA02, "Doubts", ""),
		new Achievement_t(Achievement.ACH_DIVA03, "Struggles", ""),
		new Achievement_t(Achievement.ACH_DIVA04, "Final doubts", ""),
		new Achievement_t(Achievement.ACH_DIVA05, "Going home", ""),
		new Achievement_t(Achievement.ACH_DIVAALL, "Great patient", ""),
		new Achievement_t(Achievement.ACH_TIPSALL, "Writter", ""),
	};
	
	//-----------------------------------------------------------------------------
	// Purpose: Stats
	private bool m_bRequestedStats;
	private bool m_bStatsValid;
	private bool m_bStoreStats;
	private float m_flGameFeetTraveled;
	private float m_ulTickCountGameStart;
	private double m_flGameDurationSeconds;
	
	//Stats
	private int m_LVL00;
	private int m_LVL01;
	private int m_LVL02;
	private int m_LVL03;
	private int m_LVL04;
	private int m_LVL05;
	private int m_LVL06;

	private int m_DIVA01;
	private int m_DIVA02;
	private int m_DIVA03;
	private int m_DIVA04;
	private int m_DIVA05;
	
	private int m_DIVAALL;
	
	private int m_TIP01;
	private int m_TIP02;
	private int m_TIP03;
	private int m_TIP04;
	private int m_TIP05;
	private int m_TIP06;
	private int m_TIP07;
	private int m_TIP08;
	private int m_TIP09;
	private int m_TIP10;
	
	private int m_TIPSALL;

	
	//-----------------------------------------------------------------------------
	// Purpose: Callback
	protected Callback<UserStatsReceived_t> m_UserStatsReceived;
	protected Callback<UserStatsStored_t> m_UserStatsStored;
	protected Callback<UserAchievementStored_t> m_UserAchievementStored;
	
	
	
	/// <summary>
	/// Keeping the object across scenes keeps its flags and its Steam callback registrations alive.
	/// </summary>
	private void Awake () {
		//Independent object
		DontDestroyOnLoad (gameObject);
	}
	//-----------------------------------------------------------------------------
	// Purpose: Initialize stats
	private void OnEnable() {
		// Without Steam no callbacks are registered and m_GameID keeps its default, so the flags
		// stay local only.
		if (!SteamManager.Initialized)
			return;
		
		// Cache the GameID for use in the Callbacks
		m_GameID = new CGameID(SteamUtils.GetAppID());
		
		// Held in fields so the registrations last as long as this component.
		m_UserStatsReceived = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
		m_UserStatsStored = Callback<UserStatsStored_t>.Create(OnUserStatsStored);
		m_UserAchievementStored = Callback<UserAchievementStored_t>.Create(OnAchievementStored);
		
		// These need to be reset to get the stats upon an Assembly reload in the editor.
		m_bRequestedStats = false;
		m_bStatsValid = false;
	}
	
	
	//-----------------------------------------------------------------------------
	// Purpose: Update stats data
	void Update() {
		

		// UnlockAch sets each DIVA flag to 1, so the sum reaches 5 once all five are set;
		// 1+1+1+1+0 = 4 leaves DIVAALL as it was. This runs before the Steam check, so the flag is
		// derived even without Steam, and nothing here sets it back to 0.
		if (m_DIVA01 + m_DIVA02 + m_DIVA03 + m_DIVA04 + m_DIVA05 >= 5) {
			m_DIVAALL = 1;
		}
		// Same rule for the ten tips: with every tip at 1 the sum is 10; with nine found it is 9
		// and TIPSALL is unchanged.
		if (m_TIP01 + m_TIP02 + m_TIP03 + m_TIP04 + m_TIP05 + m_TIP06 + m_TIP07 + m_TIP08 + m_TIP09 + m_TIP10 >= 10) {
			m_TIPSALL = 1;
		}
		
		
		// If Steamworks is not initialized we stop execution.
		if (!SteamManager.Initialized)
			return;
		

		// The flag only becomes true when the request is accepted, so a refused request is sent
		// again on the next frame.
		if (!m_bRequestedStats) {
			// Is Steam Loaded? if no, can't get stats, done
			if (!SteamManager.Initialized) {
				m_bRequestedStats = true;
				return;
			}
			// If yes, request our stats
			bool bSuccess = SteamUserStats.RequestCurrentStats();
			
			// This function should only return false if we weren't logged in, and we already checked that.
			// But handle it being false again anyway, just ask again later.
			m_bRequestedStats = bSuccess;
		}
		
		// Nothing is unlocked or stored until OnUserStatsReceived succeeds. Flags set before then
		// wait, and the values loaded from Steam replace them.
		if (!m_bStatsValid) {
			return;
		}
		
		// Evaluate achievements
		foreach (Achievement_t achievement in m_Achievements) {
			// Entries reported as achieved by Steam, or unlocked earlier this session, are
			// skipped, so SetAchievement is not repeated every frame.
			if (achievement.m_bAchieved) {
				continue;
			}
			
			
			// Each break belongs to its case, not to the if above it. It runs whether or not the
			// unlock happens, so no case falls into the next.
			switch (achievement.m_eAchievementID) {
			case Achievement.ACH_LVL00:
				if (m_LVL00 != 0)
					UnlockAchievement(achievement);
					break;
			case Achievement.ACH_LVL01:
				if (m_LVL01 != 0)
					UnlockAchievement(achievement);
					break;
			case Achievement.ACH_LVL02:
				if (m_LVL02 != 0)
					UnlockAchievement(achievement);
					break;
			case Achievement.ACH_LVL03:
				if (m_LVL03 != 0)
					UnlockAchievement(achievement);
					break;
			case Achievement.ACH_LVL04:
				if (m_LVL04 != 0)
					UnlockAchievement(achievement);
					break;
			case Achievement.ACH_LVL05:
				if (m_LVL05 != 0)
					UnlockAchievement(achievement);
					break;
			case Achievement.ACH_LVL06:
				if (m_LVL06 != 0)
					UnlockAchievement(achievement);
					break;
			case Achievement.ACH_DIVA01:
				if (m_DIVA01 != 0)
					UnlockAchievement(achievement);
					break;
			case Achievement.ACH_DIVA02:
				if (m_DIVA02 != 0)
					UnlockAchievement(achievement);
					break;
			case Achievement.ACH_DIVA03:
				if (m_DIVA03 != 0)
					UnlockAchievement(achievement);
					break;
			case Achievement.ACH_DIVA04:
				if (m_DIVA04 != 0)
					UnlockAchievement(achievement);
					break;
			case Achievement.ACH_DIVA05:
				if (m_DIVA05 != 0)
					UnlockAchievement(achievement);
					break;
			case Achievement.ACH_DIVAALL:
				if (m_DIVAALL != 0)
					UnlockAchievement(achievement);
					break;
			case Achievement.ACH_TIPSALL:
				if (m_TIPSALL != 0)
					UnlockAchievement(achievement);
					break;
			}
		}
		
		// Store stats in the Steam database if necessary
		if (m_bStoreStats) {
			// already set any achievements in UnlockAchievement
			
			// set stats
			SteamUserStats.SetStat("LVL00", m_LVL00);
			SteamUserStats.SetStat("LVL01", m_LVL01);
			SteamUserStats.SetStat("LVL02", m_LVL02);
			SteamUserStats.SetStat("LVL03", m_LVL03);
			SteamUserStats.SetStat("LVL04", m_LVL04);
			SteamUserStats.SetStat("LVL05", m_LVL05);
			SteamUserStats.SetStat("LVL06", m_LVL06);
			SteamUserStats.SetStat("DIVA01", m_DIVA01);
			SteamUserStats.SetStat("DIVA02", m_DIVA02);
			SteamUserStats.SetStat("DIVA03", m_DIVA03);
			SteamUserStats.SetStat("DIVA04", m_DIVA04);
			SteamUserStats.SetStat("DIVA05", m_DIVA05);
			SteamUserStats.SetStat("DIVAALL", m_DIVAALL);
			SteamUserStats.SetStat("TIP01", m_TIP01);
			SteamUserStats.SetStat("TIP02", m_TIP02);
			SteamUserStats.SetStat("TIP03", m_TIP03);
			SteamUserStats.SetStat("TIP04", m_TIP04);
			SteamUserStats.SetStat("TIP05", m_TIP05);
			SteamUserStats.SetStat("TIP06", m_TIP06);
			SteamUserStats.SetStat("TIP07", m_TIP07);
			SteamUserStats.SetStat("TIP08", m_TIP08);
			SteamUserStats.SetStat("TIP09", m_TIP09);
			SteamUserStats.SetStat("TIP10", m_TIP10);
			SteamUserStats.SetStat("TIPSALL", m_TIPSALL);
			
			
			// This sends every value set above, together with any achievements set in
			// UnlockAchievement during this frame's loop. The server's answer arrives in
			// OnUserStatsStored.
			bool bSuccess = SteamUserStats.StoreStats();
			// If this failed, we never sent anything to the server, try
			// again later.
			m_bStoreStats = !bSuccess;
		}
		
	}
	
	/// <summary>
	/// Values 1..7 map to LVL00..LVL06 and 8..12 to DIVA01..DIVA05; any other value is ignored.
	/// Only the local flag changes; Update unlocks and stores it once stats are valid.
	/// </summary>
	public void UnlockAch(int value){
		switch (value) {
		case 1:
				m_LVL00 = 1;
				break;
			case 2:
				m_LVL01 = 1;
				break;
			case 3:
				m_LVL02 = 1;
				break;
			case 4:
				m_LVL03 = 1;
				break;
			case 5:
				m_LVL04 = 1;
				break;
			case 6:
				m_LVL05 = 1;
				break;
			case 7:
				m_LVL06 = 1;
				break;
			case 8:
				m_DIVA01 = 1;
				break;
			case 9:
				m_DIVA02 = 1;
				break;
			case 10:
				m_DIVA03 = 1;
				break;
			case 11:
				m_DIVA04 = 1;
				break;
			case 12:
				m_DIVA05 = 1;
				break;
				
			
			
		}
		
		
		

	}
	
	/// <summary>
	/// Values 1..10 map to TIP01..TIP10 and request a store; other values change nothing. Setting a
	/// tip that is already 1 still requests a store.
	/// </summary>
	public void UnlockTip(int value){
			switch (value) {
			case 1:
				m_TIP01 = 1;
				m_bStoreStats = true;
				break;
			case 2:
				m_TIP02 = 1;
				m_bStoreStats = true;
				break;
			case 3:
				m_TIP03 = 1;
				m_bStoreStats = true;
				break;
			case 4:
				m_TIP04 = 1;
				m_bStoreStats = true;
				break;
			case 5:
				m_TIP05 = 1;
				m_bStoreStats = true;
				break;
			case 6:
				m_TIP06 = 1;
				m_bStoreStats = true;
				break;
			case 7:
				m_TIP07 = 1;
				m_bStoreStats = true;
				break;
			case 8:
				m_TIP08 = 1;
				m_bStoreStats = true;
				break;
			case 9:
				m_TIP09 = 1;
				m_bStoreStats = true;
				break;
			case 10:
				m_TIP10 = 1;
				m_bStoreStats = true;
				break;
				
			
			
			}
			
	}

	//-----------------------------------------------------------------------------
	// Purpose: Unlock this achievement
	private void UnlockAchievement(Achievement_t achievement) {
		// Marked achieved locally before the server confirms, so the Update loop skips it from now
		// on. The store flag makes Update push it in the same frame, because the store block runs
		// after the loop.
		achievement.m_bAchieved = true;
		SteamUserStats.SetAchievement(achievement.m_eAchievementID.ToString());
		m_bStoreStats = true;
	}
	
	//-----------------------------------------------------------------------------
	// Purpose: We have stats data from Steam. It is authoritative, so update
	//			our data with those results now.
	private void OnUserStatsReceived(UserStatsReceived_t pCallback) {
		if (!SteamManager.Initialized)
			return;
		
		// we may get callbacks for other games' stats arriving, ignore them
		if ((ulong)m_GameID == pCallback.m_nGameID) {
			if (EResult.k_EResultOK == pCallback.m_eResult) {
				Debug.Log("Received stats and achievements from Steam\n");
				
				m_bStatsValid = true;
				
				// load achievements
				foreach (Achievement_t ach in m_Achievements) {
					// The achieved state is written straight into the entry. On success, Steam's
					// display name and description replace the ones given in the array.
					bool ret = SteamUserStats.GetAchievement(ach.m_eAchievementID.ToString(), out ach.m_bAchieved);
					if (ret) {
						ach.m_strName = SteamUserStats.GetAchievementDisplayAttribute(ach.m_eAchievementID.ToString(), "name");
						ach.m_strDescription = SteamUserStats.GetAchievementDisplayAttribute(ach.m_eAchievementID.ToString(), "desc");
					}
					else {
						Debug.LogWarning("SteamUserStats.GetAchievement failed for Achievement " + ach.m_eAchievementID +
						                 "\nIs it registered in the Steam Partner site?");
					}
					
					
				}
				
				// Steam's values overwrite any flags set locally before the reply arrived.
				SteamUserStats.GetStat("LVL00", out m_LVL00);
				SteamUserStats.GetStat("LVL01", out m_LVL01);
				SteamUserStats.GetStat("LVL02", out m_LVL02);
				SteamUserStats.GetStat("LVL03", out m_LVL03);
				SteamUserStats.GetStat("LVL04", out m_LVL04);
				SteamUserStats.GetStat("LVL05", out m_LVL05);
				SteamUserStats.GetStat("LVL06", out m_LVL06);
				SteamUserStats.GetStat("DIVA01", out m_DIVA01);
				SteamUserStats.GetStat("DIVA02", out m_DIVA02);
				SteamUserStats.GetStat("DIVA03", out m_DIVA03);
				SteamUserStats.GetStat("DIVA04", out m_DIVA04);
				SteamUserStats.GetStat("DIVA05", out m_DIVA05);
				SteamUserStats.GetStat("DIVAALL", out m_DIVAALL);
				SteamUserStats.GetStat("TIP01", out m_TIP01);
				SteamUserStats.GetStat("TIP02", out m_TIP02);
				SteamUserStats.GetStat("TIP03", out m_TIP03);
				SteamUserStats.GetStat("TIP04", out m_TIP04);
				SteamUserStats.GetStat("TIP05", out m_TIP05);
				SteamUserStats.GetStat("TIP06", out m_TIP06);
				SteamUserStats.GetStat("TIP07", out m_TIP07);
				SteamUserStats.GetStat("TIP08", out m_TIP08);
				SteamUserStats.GetStat("TIP09", out m_TIP09);
				SteamUserStats.GetStat("TIP10", out m_TIP10);
				SteamUserStats.GetStat("TIPSALL", out m_TIPSALL);
				
			} else {
				Debug.Log("RequestStats - failed, " + pCallback.m_eResult);
			}
		}
	}
	
	//-----------------------------------------------------------------------------
	// Purpose: Our stats data was stored!
	private void OnUserStatsStored(UserStatsStored_t pCallback) {
		// we may get callbacks for other games' stats arriving, ignore them
		if ((ulong)m_GameID == pCallback.m_nGameID) {
			if (EResult.k_EResultOK == pCallback.m_eResult) {
				Debug.Log("StoreStats - success");
			} else if (EResult.k_EResultInvalidParam == pCallback.m_eResult) {
				// One or more stats we set broke a constraint. They've been reverted,
				// and we should re-iterate the values now to keep in sync.
				Debug.Log("StoreStats - some failed to validate");
				// Fake up a callback here so that we re-load the values.
				UserStatsReceived_t callback = new UserStatsReceived_t();
				// Marking the synthetic reply OK with this app's ID lets it pass both checks in
				// OnUserStatsReceived, so Steam's reverted values are loaded again.
				callback.m_eResult = EResult.k_EResultOK;
				callback.m_nGameID = (ulong)m_GameID;
				OnUserStatsReceived(callback);
			} else {
				Debug.Log("StoreStats - failed, " + pCallback.m_eResult);
			}
		}
	}
	
	//-----------------------------------------------------------------------------
	// Purpose: An achievement was stored
	private void OnAchievementStored(UserAchievementStored_t pCallback) {
		// we may get callbacks for other games' stats arriving, ignore them
		if ((ulong)m_GameID == pCallback.m_nGameID) {
			// A max progress of 0 marks a full unlock; any other value is a progress notification.
			if (0 == pCallback.m_nMaxProgress) {
				Debug.Log("Achievement '" + pCallback.m_rgchAchievementName + "' unlocked!");
			} else {
				Debug.Log("Achievement '" + pCallback.m_rgchAchievementName + "' progress callback, (" + pCallback.m_nCurProgress + "," + pCallback.m_nMaxProgress + ")");
			}
		}
	}
}
