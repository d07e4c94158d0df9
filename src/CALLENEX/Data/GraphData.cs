/*
 * Shared runtime store for the graph of nodes, links and objectives, and for stock per location.
 * Init clears everything and rebuilds the per-location dictionaries from DataStorage. The stock
 * and storage methods expect those keys to exist and throw on unknown location IDs. Stock changes
 * go through IncStuff and DescStuff, which also feed a windowed statistic. That statistic rolls on
 * the first change after 360 seconds of Time.time and then raises OnGlobalStatUpdated. Capacity is
 * one limit per location, and each stuff type's stock plus its reservations is checked against it
 * separately.
 */
using Cinemachine;
using CALLENEX.Graph;
using UniRx;
using UnityEngine;
using CALLENEX.Quests;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CALLENEX.Data
{
    [CreateAssetMenu(fileName = "GraphData", menuName = "CALLENEX/Data/GraphData", order = 980)]
    public class GraphData : ScriptableObject
    {
        /// <summary>
        /// Starting capacity per location, applied to each stuff type on its own.
        /// </summary>
        private const int INIT_STORAGE_LIMIT = 75;
        private const int GLOBAL_STAT_UPDATE_RATE = 360; // 360 sec = 6 min
        public int CurrentMapSeed { get; private set; }
        /// <summary>
        /// Clear sets the seed to -1, so only a seed of zero or more counts as a random map.
        /// </summary>
        public bool IsRandomMap => CurrentMapSeed >= 0;

        public Action<LocationData> OnCurrentMissionZoneChanged;
        public Action<BaseConstruction, ProductionStatusType> OnConstructionProductionStatusChangeForSoundTexts;
        public Action OnGlobalStatUpdated;

        /// /// /// /// /// /// /// /// /// /// /// /// /// /// /// /// 
        // Global and Persistent Data

        // Global Inventory for General, PersistData
        public ReactiveDictionary<string, ReactiveDictionary<StuffType, int>> GlobalStuffStorage { get; } =
            new ReactiveDictionary<string, ReactiveDictionary<StuffType, int>>();

        // Global Inventory Reservation for General, PersistData
        public Dictionary<string, Dictionary<StuffType, int>> GlobalStuffStorageReserved { get; } =
            new Dictionary<string, Dictionary<StuffType, int>>();

        // Global Inventory Limit  for General, PersistData
        public Dictionary<string, int> GlobalStuffStorageLimit { get; } =
            new Dictionary<string, int>();

        // Global Inventory Statistic for General, PersistData
        public Dictionary<GlobalStuffStatKey, GlobalStuffStatValue> GlobalStuffStat =
            new Dictionary<GlobalStuffStatKey, GlobalStuffStatValue>();

        // Base Maintenance Time for General, PersistData
        public float BaseMaintenanceTime { get; private set; } = 3 * 60;


        /// <summary>
        /// Default struct equality compares both fields, so keys with the same location ID and
        /// stuff type match.
        /// </summary>
        public struct GlobalStuffStatKey
        {
            public readonly string Location;
            public readonly StuffType Stuff;

            public GlobalStuffStatKey(string location, StuffType stuff)
            {
                Location = location;
                Stuff = stuff;
            }
        }

        /// <summary>
        /// CurrValue sums the signed changes within the current window; Delta and PrevValue hold the
        /// sum of the last finished window.
        /// </summary>
        public class GlobalStuffStatValue
        {
            public int CurrValue;
            public int PrevValue;
            public int Delta;
        }


        /// /// /// /// /// /// /// /// /// /// /// /// /// /// /// /// 
        // Non-Persistent Data

        // Global Entities List, including nodes and links for Non-Persistent Data
        [NonSerialized] public readonly List<BaseGraphEntity> GraphEntities = new List<BaseGraphEntity>();

        // Global Nodes List for Non-Persistent Data
        [NonSerialized] public readonly List<BaseNode> GraphNodes = new List<BaseNode>();

        // Global Objective Objects List for Non-Persistent Data
        [NonSerialized] public readonly List<BaseObjectiveEntity> GraphObjectives = new List<BaseObjectiveEntity>();
        
        // Unlocked campaign tiers in each location (by location asset)
        [NonSerialized] public readonly Dictionary<LocationData, List<TierData>> UnlockedCampaignsTiers = new Dictionary<LocationData, List<TierData>>(); // for General, NoPersistData
        
        // Location to node
        [NonSerialized] public readonly Dictionary<LocationData, List<BaseNode>> GraphLocationNodes = new Dictionary<LocationData, List<BaseNode>>(); // for General, NoPersistData

        // Location to link
        [NonSerialized] public readonly Dictionary<LocationData, List<BaseLink>> GraphLocationLinks = new Dictionary<LocationData, List<BaseLink>>(); // for General, NoPersistData
        
        /// <summary>
        /// Source of the locations, stuff types and tiers that Init builds from.
        /// </summary>
        [SerializeField] private DataStorage _dataStorage;
        
        // for General, NoPersistData
        [NonSerialized] private LocationData _currentLocation;
        
        // for General, NoPersistData
        public Vector2 LogoPosition { get; private set; }

        // for General, NoPersistData
        public LocationData CurrentLocation
        {
            get { return _currentLocation; }
            // Only this setter raises OnCurrentMissionZoneChanged; Init writes the field directly
            // and raises nothing.
            set
            {
                _currentLocation = value;
                OnCurrentMissionZoneChanged?.Invoke(value);
            }
        }

        /// /// /// /// /// /// /// /// /// /// /// /// /// /// /// /// 

        public LinkBehaviourType CurrentLinkBehaviourType { get; private set; } = LinkBehaviourType.Common;
        public bool IsKeyEventsOnlyQuestMode { get; private set; } = false;

        private float _lastStatUpdateTime;


        public void Init(LevelSaveSchema schema)
        {
            // Clearing comes first because the builders below use Add, which throws on keys left
            // from an earlier Init.
            Clear();
            
            GenerateGlobalStuffStorageLimit();
            GenerateStuffDict();
            // Must follow GenerateStuffDict, since it enumerates the storage that call fills.
            GenerateGlobalStuffStat();
            GenerateLocationBasedDicts();
            GenerateUnlockedCampaignsTiers();

            CurrentMapSeed = schema.System.MapSeed;
            
            // Falls back to (46, 127) when the save holds no logo position.
            LogoPosition = schema.Missions.LogoPosition != null
                ? schema.Missions.LogoPosition.ToVector2()
                : new Vector2(46, 127);

            _currentLocation = DataManager.GetConfig<LocationData>(schema.Missions.LastActiveMission);
            
            IsKeyEventsOnlyQuestMode = false;
        }


        /// <summary>
        /// The storage limits are reset in GenerateGlobalStuffStorageLimit, not here; the logo
        /// position, location and quest mode are set again by Init.
        /// </summary>
        private void Clear()
        {
            GlobalStuffStorage.Clear();
            GlobalStuffStorageReserved.Clear();
            GlobalStuffStat.Clear();

            GraphEntities.Clear();
            GraphNodes.Clear();
            GraphObjectives.Clear();
            UnlockedCampaignsTiers.Clear();
            GraphLocationNodes.Clear();
            GraphLocationLinks.Clear();

            CurrentMapSeed = -1;
            CurrentLinkBehaviourType = LinkBehaviourType.Common;
        }

        public void SetMapSeed(int mapSeed) {
            CurrentMapSeed = mapSeed;
        }
        
        public void SetLogoPosition(Vector2 pos) {
            LogoPosition = pos;
        }


        private void GenerateStuffDict()
        {
            foreach (LocationData location in _dataStorage.Locations)
            {
                // A repeated location ID would make Add throw.
                GlobalStuffStorage.Add(location.ID, new ReactiveDictionary<StuffType, int>());
                GlobalStuffStorageReserved.Add(location.ID, new Dictionary<StuffType, int>());

                foreach (StuffType stuff in _dataStorage.Stuffs)
                {
                    // Empty entries and the wildcard Any get no store.
                    if (stuff != null && stuff != DataManager.StuffTypes.Any)
                    {
                        GlobalStuffStorage[location.ID].Add(stuff, 0);
                        GlobalStuffStorageReserved[location.ID].Add(stuff, 0);
                    }
                }
            }
        }


        private void GenerateGlobalStuffStat()
        {
            foreach (var loc2Stuff in GlobalStuffStorage)
            {
                foreach (var stuff2Count in loc2Stuff.Value)
                {
                    GlobalStuffStat.Add(new GlobalStuffStatKey(loc2Stuff.Key, stuff2Count.Key),
                        new GlobalStuffStatValue());
                }
            }

            // Starts the first statistic window.
            _lastStatUpdateTime = Time.time;
        }

        private void GenerateLocationBasedDicts()
        {
            foreach (LocationData location in _dataStorage.Locations)
            { 
                GraphLocationNodes.Add(location, new List<BaseNode>());  
                GraphLocationLinks.Add(location, new List<BaseLink>());  
            }
        }
        
        
        private void GenerateUnlockedCampaignsTiers()
        {
            foreach (var loc in _dataStorage.Locations)
            {
                if (loc.IsRootCampaignLocation)
                {
                    // Root campaign locations start with the first tier unlocked; First throws if
                    // DataStorage has no tiers.
                    UnlockedCampaignsTiers.Add(loc, new List<TierData>() { _dataStorage.Tiers.First() });
                }
            }
        }


        private void GenerateGlobalStuffStorageLimit()
        {
            GlobalStuffStorageLimit.Clear();
            foreach (var location in _dataStorage.Locations)
                GlobalStuffStorageLimit.Add(location.ID, INIT_STORAGE_LIMIT);
        }


        public void AddEntity(BaseGraphEntity entity)
        {
            // Every list is checked for membership first, so adding the same entity twice leaves
            // no duplicates.
            if (!GraphEntities.Contains(entity))
            {
                GraphEntities.Add(entity);
            }
            
            if (entity is BaseNode baseNode && !GraphNodes.Contains(baseNode))
            {
                GraphNodes.Add(baseNode);
            }

            if (entity is BaseObjectiveEntity baseObjective && !GraphObjectives.Contains(baseObjective))
            {
                GraphObjectives.Add(baseObjective);
            }
        }

        public void RemoveEntity(BaseGraphEntity entity)
        {
            // Only GraphEntities and GraphNodes are changed here.
            if (GraphEntities.Contains(entity))
            {
                GraphEntities.Remove(entity);
            }
            
            if (entity is BaseNode baseNode && GraphNodes.Contains(baseNode))
            {
                GraphNodes.Remove(baseNode);
            }
        }

        public void AddLocationEntity(LocationData location, BaseGraphEntity entity)
        {
            // The location must be one built by Init; an unknown or null location throws here,
            // whereas RemoveActivatedEntity logs and returns.
            if (entity is BaseNode node && !GraphLocationNodes[location].Contains(node))
            {
                GraphLocationNodes[location].Add(node);
            }

            if (entity is BaseLink link && !GraphLocationLinks[location].Contains(link))
            {
                GraphLocationLinks[location].Add(link);
            }
        }

        public void RemoveActivatedEntity(LocationData location, BaseGraphEntity entity)
        {
            if (location == null || !GraphLocationNodes.ContainsKey(location) || !GraphLocationLinks.ContainsKey(location))
            {
                Debug.LogError($"[CALLENEX] Incorrect ActiveEntity location - {location} with GraphLocationNodes.Count: {GraphLocationNodes.Count}, GraphLocationLinks.Count: {GraphLocationLinks.Count}");
                return;
            }
            
            if (entity is BaseNode node && GraphLocationNodes[location].Contains(node))
            {
                GraphLocationNodes[location].Remove(node);
            }

            if (entity is BaseLink link && GraphLocationLinks[location].Contains(link))
            {
                GraphLocationLinks[location].Remove(link);
            }
        }

        public List<BaseNode> GetNodesByConstructionType(ConstructionData constructionData)
        {
            // Matches nodes by their construction's config reference.
            return GraphNodes.FindAll(n => n.Construction.Config == constructionData);
        }

        public BaseNode GetNodeByEntityID(string id)
        {
            return GraphNodes.FirstOrDefault(n => n.ID == id);
        }

        public BaseNode GetLastCreatedNode(ConstructionData constructionData)
        {
            // GraphNodes keeps insertion order, so this is the most recently added match, or null
            // if there is none.
            return GraphNodes.LastOrDefault(i => i.Construction.Config == constructionData);
        }

        public List<T> GetConstructionByType<T>() where T : class
        {
            List<T> res = new List<T>();

            // Matches the exact runtime type, so subclasses of T are left out.
            GraphNodes.FindAll(n => n.Construction.GetType() == typeof(T))
                .ForEach(i => res.Add(i.Construction as T));

            return res;
        }

        public IEnumerable<T> GetConstructionByTypeInLocation<T>(LocationData location) where T : class
        {
            // The filter runs at once, while the cast to T runs lazily on enumeration.
            return GraphNodes.FindAll(n => n.Construction.Location == location && n.Construction.GetType() == typeof(T))
                .Select(i => i.Construction as T);
        }

        public bool IsGlobalStuffEnough(LocationData location, StuffType stuff, int count = 1)
        {
            // Reservations are not counted. With stock 5, a count of 5 gives true and 6 gives
            // false.
            return GlobalStuffStorage[location.ID][stuff] - count >= 0;
        }

        public bool IsGlobalStuffEnough(LocationData location, CostElement costElement)
        {
            return GlobalStuffStorage[location.ID][costElement.Stuff] - costElement.Amount >= 0;
        }

        public bool IsGlobalStuffEnough(LocationData location, List<CostElement> costList)
        {
            // An empty cost list gives true.
            return costList.All(cost => IsGlobalStuffEnough(location, cost.Stuff, cost.Amount));
        }

        public void IncStuff(LocationData location, StuffType stuffType, int count = 1)
        {
            // The statistic records the full requested count even when the added amount is
            // clipped. Example: limit 75, stock 74, nothing reserved, count 3 gives 1 free slot,
            // so 1 is added while the statistic gains 3.
            UpdateGlobalStuffStat(location.ID, stuffType, count);

            // If there is not enough room, only the space that is free is added; with none free,
            // nothing is added.
            if (CountEmptySpace(location, stuffType) < count)
                count = Mathf.Max(0, CountEmptySpace(location, stuffType)); //если не хватает места, добавляем доступное

            GlobalStuffStorage[location.ID][stuffType] += count;
        }

        public void IncStuff(LocationData location, List<CostElement> costList)
        {
            foreach (var cost in costList)
            {
                IncStuff(location, cost.Stuff, cost.Amount);
            }
        }

        public void IncStuff(LocationData location, CostElement cost)
        {
            IncStuff(location, cost.Stuff, cost.Amount);
        }

        public void DescStuff(LocationData location, StuffType stuff, int count = 1)
        {
            // The decrease is recorded even when stock is short and nothing is removed, so stock
            // never goes below zero here.
            UpdateGlobalStuffStat(location.ID, stuff, -count);

            if (!IsGlobalStuffEnough(location, stuff, count))
            {
                return;
            }

            GlobalStuffStorage[location.ID][stuff] -= count;
        }
        
        public void DescStuff(LocationData location, List<CostElement> costList)
        {
            // Each element is checked on its own, so some may be removed while others are skipped.
            foreach (var cost in costList)
            {
                DescStuff(location, cost.Stuff, cost.Amount);
            }
        }

        public void DescStuff(LocationData location, CostElement cost)
        {
            DescStuff(location, cost.Stuff, cost.Amount);
        }


        public void ReservedGlobalStuffStorageSlot(LocationData location, StuffType stuffType)
        {
            // There is no bound check, so withdrawing more than was reserved makes the count
            // negative and adds free space.
            GlobalStuffStorageReserved[location.ID][stuffType]++;
        }

        public void WithdrawReserveGlobalStuffStorageSlot(LocationData location, StuffType stuffType)
        {
            GlobalStuffStorageReserved[location.ID][stuffType]--;
        }

        public bool HasGlobalStuffStorageSpace(LocationData location, StuffType stuffType)
        {
            // True only when at least one slot is free.
            return CountEmptySpace(location, stuffType) > 0;
        }


        public int CountEmptySpace(LocationData location, StuffType stuffType)
        { 
            // Goods reserved on their way in take up room. Example: limit 75, stock 70, reserved 2
            // gives 3.
            return GlobalStuffStorageLimit[location.ID] - GlobalStuffStorage[location.ID][stuffType] - GlobalStuffStorageReserved[location.ID][stuffType];
        }


        public void IncreaseGlobalStorageLimit(LocationData location, int addCapacity)
        {
            // The limit is shared by every stuff type in the location; a negative value lowers it.
            GlobalStuffStorageLimit[location.ID] += addCapacity;
        }

        public void ChangeConstructionProductionStatusForSoundTexts(BaseConstruction construction, ProductionStatusType status)
        {
            OnConstructionProductionStatusChangeForSoundTexts?.Invoke(construction, status);
        }


        public int GetGlobalStuffStatDelta(string location, StuffType stuff)
        {
            GlobalStuffStatKey key = new GlobalStuffStatKey(location, stuff);
            // Unknown keys give 0, and every key stays 0 until the first window rolls.
            if (!GlobalStuffStat.TryGetValue(key, out var value)) return 0;
            return value.Delta;
        }


        private void UpdateGlobalStuffStat(string location, StuffType stuff, int newValue)
        {
            GlobalStuffStatKey key = new GlobalStuffStatKey(location, stuff);

            // Adds missing keys, such as stuff types not present at Init.
            if (!GlobalStuffStat.ContainsKey(key))
            {
                GlobalStuffStat.Add(new GlobalStuffStatKey(location, stuff), new GlobalStuffStatValue());
            }

            GlobalStuffStat[key].CurrValue += newValue;

            // The window is checked only when a change arrives, and the change that triggers the
            // roll counts in the window being closed. Example: last roll at 100 s and a change at
            // 470 s gives 370 ≥ 360, so it rolls.
            if (Time.time - _lastStatUpdateTime < GLOBAL_STAT_UPDATE_RATE) return;

            _lastStatUpdateTime = Time.time;

            // Rolls every key at once: Delta is the net change over the finished window, then the
            // window starts again at zero.
            foreach (var pair in GlobalStuffStat)
            {
                pair.Value.Delta = pair.Value.CurrValue;
                pair.Value.PrevValue = pair.Value.CurrValue;
                pair.Value.CurrValue = 0;
            }

            OnGlobalStatUpdated?.Invoke();
        }


        public List<BaseObjectiveEntity> GetObjectivesObjectsByQuest(QuestDataSO quest)
        {
            // Matches objectives by quest reference.
            return GraphObjectives.FindAll(i => i.Quest == quest);
        }


        public void SetQuestMode(bool isKeyEventsQuestOnlyMode)
        {
            IsKeyEventsOnlyQuestMode = isKeyEventsQuestOnlyMode;
        }


        public void SetCurrentLinkBehaviourType(LinkBehaviourType linkBehaviourType)
        {
            CurrentLinkBehaviourType = linkBehaviourType;
        }
    }
}
