/*
 * Holds the game's configuration assets in one ScriptableObject asset made from the editor's
 * Create menu. Each category of BaseDataSO is kept in its own serialized list, and single
 * references point to specific entries such as speed statuses, quest UI events and achievements.
 * The lists are filled in the inspector and read at runtime through read-only properties.
 * GetConfig<T> turns a string ID into an asset: it picks the list whose element type is exactly
 * the requested type and returns the first entry whose ID equals it, or null when the type has no
 * list or no entry matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALLENEX.Audio;
using CALLENEX.Quests;
using UnityEngine;
using CALLENEX.Research;

namespace CALLENEX.Data
{
    /// <summary>
    /// The order value only sorts this entry among the editor's Create menu items. It has no effect
    /// on runtime lookup.
    /// </summary>
    [CreateAssetMenu(fileName = "DataStorage", menuName = "CALLENEX/Data/DataStorage", order = 999)]
    public class DataStorage : ScriptableObject
    {
        #region Datas
        
        /// <summary>
        /// [field: SerializeField] makes Unity serialize the compiler-generated backing field. The
        /// value is set in the inspector, while other code can only read it through the getter. The
        /// properties below use the same pattern.
        /// </summary>
        [field: SerializeField] public AvailableContentData AvailableContent { get; private set; }

        /// <summary>
        /// These two are plain public fields, so unlike the properties around them, any code
        /// holding this asset can reassign them.
        /// </summary>
        [SerializeField] public BaseDataSO ResearchCategoryConstructions;
        [SerializeField] public BaseDataSO ResearchCategoryUpgrades;
        /// <summary>
        /// Lists start empty rather than null, so a freshly created asset can be searched by
        /// GetConfig without a null check.
        /// </summary>
        [field: SerializeField] public List<StuffType> Stuffs { get; private set; } = new List<StuffType>();
        [field: SerializeField] public List<ConstructionData> Constructions { get; private set; } = new List<ConstructionData>();
        /// <summary>
        /// This reference is kept apart from Stuffs, and GetConfig never looks at it. It can be
        /// found by ID only if the same asset is also placed in Stuffs.
        /// </summary>
        [field: SerializeField] public StuffType StuffTypeAny { get; private set; }
        /// <summary>
        /// GetConfig&lt;LocationData&gt; searches only Locations, so this reference is reachable by
        /// ID only if it is listed there as well.
        /// </summary>
        [field: SerializeField] public LocationData MasterLocation { get; private set; }
        [field: SerializeField] public List<LocationData> Locations { get; private set; } = new List<LocationData>();
        [field: SerializeField] public List<ResourceZoneDataSO> ResourceZones { get; private set; } = new List<ResourceZoneDataSO>();
        [field: SerializeField] public List<QuestsArcDataSO> QuestArcs { get; private set; } = new List<QuestsArcDataSO>();
        [field: SerializeField] public List<QuestDataSO> Quests { get; private set; } = new List<QuestDataSO>();
        [field: SerializeField] public List<ResearchConfigSO> Researches { get; private set; } = new List<ResearchConfigSO>();
        [field: SerializeField] public List<QuestUIEventType> QuestUIEvents { get; private set; } = new List<QuestUIEventType>();
        [field: SerializeField] public List<TierData> Tiers { get; private set; } = new List<TierData>();
        [field: SerializeField] public List<GameSpeedStatus> GameSpeedStatuses { get; private set; } = new List<GameSpeedStatus>();
        [field: SerializeField] public List<WeatherData> Weather { get; private set; } = new List<WeatherData>();
        [field: SerializeField] public List<ConstructionEffect> ConstructionEffects { get; private set; } = new List<ConstructionEffect>();
        [field: SerializeField] public List<UITerm> Terms { get; private set; } = new List<UITerm>();
        /// <summary>
        /// These are named references to individual quest UI event types, so code can select a
        /// specific event directly instead of looking it up by an ID string in QuestUIEvents.
        /// </summary>
        [field: SerializeField] public QuestUIEventType QuestUIEventTypeOpenBuildMenu { get; private set; }
        [field: SerializeField] public QuestUIEventType QuestUIEventTypeOpenResearchMenu { get; private set; }
        [field: SerializeField] public QuestUIEventType QuestUIEventTypeCameraMove { get; private set; }
        [field: SerializeField] public QuestUIEventType QuestUIEventTypeCameraZoom { get; private set; }
        [field: SerializeField] public QuestUIEventType QuestUIEventTypeMoveToMissionClick { get; private set; }
        [field: SerializeField] public QuestUIEventType QuestUIEventTypeClickToSteamIcon { get; private set; }
        [field: SerializeField] public QuestUIEventType QuestUIEventTypeClickToDiscordIcon { get; private set; }
        /// <summary>
        /// These are direct references to individual speed statuses, assigned separately from the
        /// GameSpeedStatuses list that GetConfig searches.
        /// </summary>
        [field: SerializeField] public GameSpeedStatus GameSpeedStatusPause { get; private set; }
        [field: SerializeField] public GameSpeedStatus GameSpeedStatus1x { get; private set; }
        [field: SerializeField] public GameSpeedStatus GameSpeedStatus2x { get; private set; }
        [field: SerializeField] public GameSpeedStatus GameSpeedStatus3x { get; private set; }
        /// <summary>
        /// These are achievement assets referenced one by one. GetConfig has no branch for
        /// AchievementsData, so they are reached only through these properties.
        /// </summary>
        [field: SerializeField] public AchievementsData AchievementResearchFirst { get; private set; }
        [field: SerializeField] public AchievementsData AchievementResearchConstruction50 { get; private set; }
        [field: SerializeField] public AchievementsData AchievementResearchConstructionAll { get; private set; }
        [field: SerializeField] public AchievementsData AchievementResearchUpgrades50 { get; private set; }
        [field: SerializeField] public AchievementsData AchievementResearchUpgradesAll { get; private set; }
        [field: SerializeField] public AchievementsData AchievementResearchAll { get; private set; }
        /// <summary>
        /// These lists are subsets of construction assets. GetConfig searches only Constructions,
        /// so an asset here must also be in Constructions if it has to be found by ID.
        /// </summary>
        [field: SerializeField] public List<ConstructionData> ConstructionStorages { get; private set; } = new List<ConstructionData>();
        [field: SerializeField] public List<ConstructionData> ConstructionPillars { get; private set; } = new List<ConstructionData>();                
        [field: SerializeField] public List<ZoneStorageCapacityResearches> ResearchesStorageCapacity { get; private set; } = new List<ZoneStorageCapacityResearches>();
        [field: SerializeField] public Setting SettingSharingData { get; private set; }
        [field: SerializeField] public List<LinkBuildCostPair> LinkBuildCost { get; private set; }
        [field: SerializeField] public AudioBridge AudioBridge { get; private set; }
        [field: SerializeField] public List<EndGameMessageStepData> EndGameMessageSteps { get; private set; } = new List<EndGameMessageStepData>();

        [field: SerializeField] public Sprite StoreSteamIconSprite { get; private set; }
        [field: SerializeField] public Sprite StoreGogIconSprite { get; private set; }
        [field: SerializeField] public Sprite StoreEgsIconSprite { get; private set; }

        /// <summary>
        /// [Serializable] lets Unity store instances inline in the ResearchesStorageCapacity list
        /// on this asset. Each instance groups the research configs listed for one location.
        /// </summary>
        [Serializable]
        public class ZoneStorageCapacityResearches
        {
            public LocationData Location;
            public List<ResearchConfigSO> Researches = new List<ResearchConfigSO>();
        }
        /// <summary>
        /// Pairs a link behaviour type with a cost. Instances are stored inline in LinkBuildCost.
        /// </summary>
        [Serializable]
        public class LinkBuildCostPair
        {
            public Graph.LinkBehaviourType BehaviourType;
            public CostElement Cost;
        }
        /// <summary>
        /// This is a separate list of resource zone assets. GetConfig&lt;ResourceZoneDataSO&gt;
        /// searches only ResourceZones, not this list.
        /// </summary>
        [field: SerializeField] public List<ResourceZoneDataSO> ForestsResourceZones { get; private set; } = new List<ResourceZoneDataSO>();
        [field: SerializeField] public List<StuffType> ResourceBarStuffs { get; private set; } = new List<StuffType>();

        #endregion


        /// <summary>
        /// Retrieves a config object from the database based on the provided ID.
        /// </summary>
        /// <typeparam name="T">The type of the config object. It must be derived from BaseDataSO.</typeparam>
        /// <param name="configID">The ID of the config object to retrieve.</param>
        /// <returns>The config object of type <typeparamref name="T"/> that matches the provided ID, or null if no matching object is found.</returns>
        public T GetConfig<T>(string configID) where T : BaseDataSO
        {
            // Each branch compares typeof(T) for exact equality, so a request for a subclass or
            // for BaseDataSO itself matches no branch and falls through to default. Every matching
            // branch does a linear scan of one list.
            if (typeof(T) == typeof(StuffType))
            {
                // FirstOrDefault returns the earliest match in list order, so when IDs are
                // duplicated the later entries are never returned. The as T cast yields the found
                // entry unchanged because T is exactly the list's element type. For example,
                // GetConfig<StuffType>("x") scans Stuffs and returns null if no entry has ID "x".
                return Stuffs.FirstOrDefault(i => i.ID == configID) as T;
            }

            if (typeof(T) == typeof(ConstructionData))
            {
                return Constructions.FirstOrDefault(i => i.ID == configID) as T;
            }

            if (typeof(T) == typeof(LocationData))
            {
                return Locations.FirstOrDefault(i => i.ID == configID) as T;
            }

            if (typeof(T) == typeof(ResourceZoneDataSO))
            {
                return ResourceZones.FirstOrDefault(i => i.ID == configID) as T;
            }

            if (typeof(T) == typeof(QuestsArcDataSO))
            {
                return QuestArcs.FirstOrDefault(i => i.ID == configID) as T;
            }

            if (typeof(T) == typeof(QuestDataSO))
            {
                return Quests.FirstOrDefault(i => i.ID == configID) as T;
            }

            if (typeof(T) == typeof(ResearchConfigSO))
            {
                return Researches.FirstOrDefault(i => i.ID == configID) as T;
            }

            if (typeof(T) == typeof(QuestUIEventType))
            {
                return QuestUIEvents.FirstOrDefault(i => i.ID == configID) as T;
            }

            if (typeof(T) == typeof(TierData))
            {
                return Tiers.FirstOrDefault(i => i.ID == configID) as T;
            }

            if (typeof(T) == typeof(GameSpeedStatus))
            {
                return GameSpeedStatuses.FirstOrDefault(i => i.ID == configID) as T;
            }
            
            if (typeof(T) == typeof(UITerm))
            {
                return Terms.FirstOrDefault(i => i.ID == configID) as T;
            }
            
            if (typeof(T) == typeof(UIConstructionProductionStatusConfig))
            {
                return Terms.FirstOrDefault(i => i.ID == configID) as T;
            }
            
            if (typeof(T) == typeof(EndGameMessageStepData))
            {
                return EndGameMessageSteps.FirstOrDefault(i => i.ID == configID) as T;
            }

            if (typeof(T) == typeof(WeatherData))
            {
                return Weather.FirstOrDefault(i => i.ID == configID) as T;
            }
            
            if (typeof(T) == typeof(ConstructionEffect))
            {
                return ConstructionEffects.FirstOrDefault(i => i.ID == configID) as T;
            }

            // This is reached for any type without a branch. Since T is a reference type, default
            // is null, which is the same result a caller gets for an unknown ID, so callers cannot
            // tell the two cases apart.
            return default;

        }
    }
}
