/*
 * Sends achievement unlocks to every achievements SDK that the SDK manager returns, or keeps the
 * IDs in a persisted string cache when they can't be sent yet. Init must run first to supply the
 * storage and the service list. An unlock goes out directly only while at least one service is
 * initialized and AvailableContent is null. Otherwise the ID is cached, and
 * UnlockCachedAchievements later hands the cache to the services under the same condition.
 */
using System.Collections.Generic;
using System.Linq;
using CALLENEX.Data;

namespace CALLENEX.Services
{
    public class AchievementsManager : IMPTService
    {
        private DataStorage _dataStorage;
        private List<IAchievementsService> _servicesList;

        /// <summary>
        /// Each listed service must derive from BaseService or the cast throws. One initialized
        /// service is enough to count.
        /// </summary>
        private bool HasInitedAchievementsService => _servicesList != null && _servicesList.Any(i => ((BaseService)(object)i).IsInitialized);

        public AchievementsManager Init(DataStorage dataStorage, SDKManager sdkManager)
        {
            _dataStorage = dataStorage;
            _servicesList = sdkManager.GetAchievementsSDKList();
            
            return this;
        }
        
        // GOOD PRACTICE: if not have open slot to quest (not AvailableContent) - store ach ID to cache
        public void UnlockAchievements(AchievementsData achievementsData)
        {
            if (HasInitedAchievementsService && _dataStorage.AvailableContent == null)
            {
                foreach (IAchievementsService service in _servicesList)
                {
                    service.UnlockAchievement(achievementsData.ID);
                }
                return;
            }

            var cache = EnvConfig.GetPPString(EnvConfig.ACHIEVEMENTS_UNLOCKED_CACHE);
            // IDs are stored separated by semicolons, and one already present is skipped. For
            // example, an empty cache becomes "A", then adding B gives "A;B", and adding A again
            // changes nothing.
            if (cache.Split(";").Contains(achievementsData.ID)) return;
            
            var newCacheList = cache == string.Empty ? achievementsData.ID : cache + ";" + achievementsData.ID;
            EnvConfig.SetPPString(EnvConfig.ACHIEVEMENTS_UNLOCKED_CACHE, newCacheList);
        }
        
        // GOOD PRACTICE: when we have free slot - call it to unlock "missed" achievements
        public void UnlockCachedAchievements()
        {
            if (!HasInitedAchievementsService || _dataStorage.AvailableContent != null) return;
            var cache = EnvConfig.GetPPString(EnvConfig.ACHIEVEMENTS_UNLOCKED_CACHE);
            if (cache == string.Empty) return;
            
            var achList = cache.Split(";");
            
            foreach (IAchievementsService service in _servicesList)
            {
                service.UnlockCachedAchievements(achList);
            }
            
            // The cache is emptied once every service has been handed the list.
            EnvConfig.SetPPString(EnvConfig.ACHIEVEMENTS_UNLOCKED_CACHE, string.Empty);
        }
    }
}
