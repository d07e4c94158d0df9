/*
 * Connects to Steam and unlocks achievements through its user stats. Init must run once per
 * session. UnityUpdate must then run every frame to pump Steam callbacks, request the current
 * stats and store pending changes, and Dispose shuts the API down. Unlocks are sent only after the
 * stats callback confirms that stats arrived for this game.
 */
using System;
using CALLENEX.Services;
using Steamworks;
using UnityEngine;

namespace CALLENEX.Services
{
    public class SteamworksService : BaseService, ISDKService, IAchievementsService
    {
        /// <summary>
        /// Kept in a field so the stats callback registration lasts as long as the service.
        /// </summary>
        protected Callback<UserStatsReceived_t> _userStatsReceived;

        private const int APP_ID = 0;

        private CGameID _gameID;
        private bool _isStatsRequested;
        /// <summary>
        /// Set whenever stats were requested or changed. The next UnityUpdate calls StoreStats and
        /// clears it.
        /// </summary>
        private bool _isNeedStoreData;
        private bool _isStatsReceived;

        public void Init()
        {
            if (IsInitialized) throw new Exception("Tried to Initialize the SteamAPI twice in one session!");

            // These checks only log, and Init continues even if they fail.
            if (!Packsize.Test()) Debug.LogError("[Steamworks.NET] Packsize Test returned false, the wrong version of Steamworks.NET is being run in this platform.");
            if (!DllCheck.Test()) Debug.LogError("[Steamworks.NET] DllCheck Test returned false, One or more of the Steamworks binaries seems to be the wrong version.");

            try
            {
                // A true result means Steam will relaunch the game itself, so this instance quits.
                if (SteamAPI.RestartAppIfNecessary(new AppId_t(APP_ID)))
                {
                    Application.Quit();
                    return;
                }
            }
            catch (DllNotFoundException e)
            { // We catch this exception here, as it will be the first occurence of it.
                Debug.LogError("[Steamworks.NET] Could not load [lib]steam_api.dll/so/dylib. It's likely not in the correct location. Refer to the README for more details.\n" + e);
                Application.Quit();
                return;
            }

            IsInitialized = SteamAPI.Init();

            _gameID = new CGameID(SteamUtils.GetAppID());

            _userStatsReceived = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
        }

        public void Dispose()
        {
            if (IsInitialized)
            {
                SteamAPI.Shutdown();
            }
        }

        public void UnityUpdate()
        {
            if (IsInitialized)
            {
                SteamAPI.RunCallbacks();
            }

            if (IsInitialized && !_isStatsRequested)
            {
                // The request is retried each frame until it is accepted, and the store flag is
                // set on every attempt.
                _isStatsRequested = SteamUserStats.RequestCurrentStats();

                _isNeedStoreData = true;
            }

            if (_isNeedStoreData)
            {
                SteamUserStats.StoreStats();
                _isNeedStoreData = false;
            }
        }

        private void OnUserStatsReceived(UserStatsReceived_t callback)
        {
            if (!IsInitialized) return;

            // Only a successful result for this game's ID marks stats as received, and that
            // unblocks UnlockAchievement.
            if ((ulong)_gameID == callback.m_nGameID)
            {
                if (EResult.k_EResultOK == callback.m_eResult)
                {
                    _isStatsReceived = true;
                }
            }
        }

        public void UnlockAchievement(string id)
        {
            if (!IsInitialized || !_isStatsRequested || !_isStatsReceived) return;
            SteamUserStats.GetAchievement(id, out bool isAlreadyUnlocked);
            // An achievement that is already unlocked is skipped, so no needless store is queued.
            if (isAlreadyUnlocked) return;

            SteamUserStats.SetAchievement(id);
            _isNeedStoreData = true;
        }

        public void UnlockCachedAchievements(string[] ids)
        {
            // Until stats have arrived, this returns without unlocking any ID.
            if (!IsInitialized || !_isStatsRequested || !_isStatsReceived) return;

            foreach (string id in ids)
            {
                UnlockAchievement(id);
            }
        }
    }
}
