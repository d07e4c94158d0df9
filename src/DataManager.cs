/*
 * Static access point for two shared objects, the config storage and the runtime graph data, which
 * SetDataStorages installs before the lookups read them. Queries filter configs through the
 * available-content check and the unlocked tier lists kept per root campaign location, then derive
 * which tiers and stuff types a location can use from the constructions it allows. Completed
 * quests go through UnlockTierIfPossible, which fills the tier lists that those queries read.
 * Nested static classes give named shortcuts to fixed entries of the storage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALLENEX.Data;
using UnityEngine;
using CALLENEX.Quests;
using CALLENEX.Research;

public static class DataManager
{
    public static DataStorage DataStorage { get; private set; }
    public static GraphData GraphData { get; private set; }

    /// <summary>
    /// Most members read these two references, so they stay null and lookups fail until this runs;
    /// calling it again replaces both for all later reads.
    /// </summary>
    public static void SetDataStorages(DataStorage dataStorage, GraphData graphData)
    {
        DataStorage = dataStorage;
        GraphData = graphData;
    }

    /// <summary>
    /// A missing config is logged with its ID and type name and then raises, so callers never
    /// receive null from this method.
    /// </summary>
    public static T GetConfig<T>(string configID) where T : BaseDataSO
    {
        var config = DataStorage.GetConfig<T>(configID);

        if (config == null)
        {
            Debug.LogError($"DataManager: \"{configID}\" with {typeof(T).Name} not found in DataStorage");
            throw new InvalidOperationException();
        }

        return config;
    }

    #region Stuffs

    /// <summary>
    /// Shortcut classes like this one read DataStorage on every access, so their values follow the
    /// most recent SetDataStorages call.
    /// </summary>
    public static class StuffTypes
    {
        public static StuffType Any => DataManager.DataStorage.StuffTypeAny;
    }

    #endregion

    #region Constructions

    public static class Constructions
    {
        public static List<ConstructionData> Storages => DataStorage.ConstructionStorages;
        public static List<ConstructionData> Pillars => DataStorage.ConstructionPillars;
    }

    #endregion

    #region ResourceZones

    public static class ResourceZones
    {
        public static List<ResourceZoneDataSO> Forests => DataStorage.ForestsResourceZones;
    }

    #endregion

    #region Tier

    /// <summary>
    /// A tier passes only if it is in the unlocked list of the location's root campaign location
    /// and also passes the available-content check; the dictionary lookup runs inside the filter,
    /// once per tier, when the result is enumerated.
    /// </summary>
    private static IEnumerable<TierData> GetAvailableTiers(LocationData location)
    {
        return DataStorage.Tiers
            .Where(t => GraphData.UnlockedCampaignsTiers[location.GetRootCampaignLocation()].Contains(t))
            .Where(IsAvailableContent);
    }

    public static IEnumerable<TierData> GetAvailableTiersInLocation(LocationData location)
    {
        var locationConstructions = location.GetLocationConstructions();
        // A tier is kept when at least one of its constructions is allowed in this location; for
        // example, a tier of {Sawmill, Mine} in a location allowing only Sawmill is kept.
        return GetAvailableTiers(location).Where(tier => tier.Constructions.Any(locationConstructions.Contains));
    }

    /// <summary>
    /// Only completed quests unlock anything; a tier can list several quest-location pairs, and
    /// each matching pair unlocks it for its location's root campaign location.
    /// </summary>
    public static void UnlockTierIfPossible(QuestDataSO quest)
    {
        if (!quest.IsComplete)
            return;

        foreach (var tier in DataStorage.Tiers)
        {
            foreach (var unlockedByQuestPair in tier.UnlockedByQuestLocation)
            {
                // The property pattern fails for a null pair, so null entries are skipped along
                // with pairs naming a different quest.
                if (unlockedByQuestPair is not {Quest: var q} || q != quest)
                    continue;

                // Unlocks are keyed by the root campaign location, the same key GetAvailableTiers
                // uses, so every location under that root sees the tier.
                var location = unlockedByQuestPair.Location.GetRootCampaignLocation();
                // The first unlock for a root location creates its list.
                if (!GraphData.UnlockedCampaignsTiers.ContainsKey(location))
                {
                    GraphData.UnlockedCampaignsTiers.Add(location, new List<TierData>());
                }

                // The containment check keeps each tier at most once, so completing or re-checking
                // the same quest repeatedly changes nothing.
                if (!GraphData.UnlockedCampaignsTiers[location].Contains(tier))
                {
                    GraphData.UnlockedCampaignsTiers[location].Add(tier);
                }
            }
        }
    }

    #endregion

    #region AvailableContent

    public static bool IsAvailableContent(BaseDataSO data)
    {
        // With no available-content config every item counts as available; otherwise that config
        // decides.
        return DataStorage.AvailableContent == null || DataStorage.AvailableContent.IsAvailableContent(data);
    }

    #endregion

    #region Stuff

    public static IEnumerable<StuffType> GetAvailableStuffs(
        TierData tier,
        LocationData location
    )
    {
        // Only constructions that are in this tier, pass the content check and are allowed in the
        // location contribute.
        var locationConstructions = location.GetLocationConstructions();

        var availableConstructions = tier.Constructions
            .Where(IsAvailableContent)
            .Where(i => locationConstructions.Contains(i));

        var availableStuffs = new List<StuffType>();

        foreach (var availableConstruction in availableConstructions)
        {
            // Stuff types from both output and input pins are collected, with Any left out; for
            // example out pin Wood plus in pin Any gives just Wood.
            availableStuffs.AddRange(availableConstruction.PinsOut
                .Where(pin => pin.StuffType != StuffTypes.Any)
                .Select(pin => pin.StuffType));

            availableStuffs.AddRange(availableConstruction.PinsIn
                .Where(pin => pin.StuffType != StuffTypes.Any)
                .Select(pin => pin.StuffType));
        }

        // Several constructions can share a type, so duplicates are removed; for example Sawmill
        // (in Wood, out Plank) and Forester (out Wood) give {Plank, Wood}.
        return availableStuffs.Distinct();
    }

    public static IEnumerable<StuffType> GetAvailableStuffs(LocationData location)
    {
        var availableStuffs = new List<StuffType>();

        // Combines every available tier in the location and deduplicates again, since tiers can
        // yield the same stuff type.
        foreach (var tier in GetAvailableTiersInLocation(location))
        {
            availableStuffs.AddRange(GetAvailableStuffs(tier, location));
        }

        return availableStuffs.Distinct();
    }

    public static List<StuffType> GetCurrentLocationOutGameplayNodesStuff()
    {
        List<StuffType> stuffTyps = new List<StuffType>();
        // Unlike GetAvailableStuffs this reads the placed gameplay nodes of the current location,
        // not configs, and keeps only their unlocked output pins.
        List<BaseConstruction> gameplayNodes = GraphManager.Instance().GetCurrentLocationGameplayNodes().ToList();

        foreach (var node in gameplayNodes)
        {
            IEnumerable<StuffType> availableStuffs = node.Config.PinsOut.Where(p => p.IsUnlocked).Select(i => i.StuffType);

            foreach (var stuffType in availableStuffs)
            {
                // The containment check deduplicates while keeping the order in which types first
                // appear; Any is not excluded here.
                if (!stuffTyps.Contains(stuffType))
                {
                    stuffTyps.Add(stuffType);
                }
            }
        }
        return stuffTyps;
    }

    #endregion

    #region Researches

    public static List<ResearchConfigSO> GetAvailableResearches()
    {
        // Returns a new list of researches that both pass the content check and are already
        // unlocked.
        return DataStorage.Researches.Where(IsAvailableContent).Where(i => i.IsUnlocked).ToList();
    }

    public static int GetResearchesByCategoryCount(BaseDataSO category)
    {
        return DataStorage.Researches.Count(i => i.Category == category);
    }

    public static int GetResearchesByCategoryCount(BaseDataSO category, List<string> ids)
    {
        // Counts only researches in the category whose ID is also in ids; for example, three
        // construction researches of which ids holds two give 2.
        return DataStorage.Researches.Count(i => i.Category == category && ids.Contains(i.ID));
    }

    public static class ResearchCategory
    {
        public static BaseDataSO ResearchCategoryConstructions => DataStorage.ResearchCategoryConstructions;
        public static BaseDataSO ResearchCategoryUpgrades => DataStorage.ResearchCategoryUpgrades;
    }

    public static class ResearchAchievements
    {
        public static AchievementsData AchievementResearchFirst => DataStorage.AchievementResearchFirst;

        public static AchievementsData AchievementResearchConstruction50 => DataStorage.AchievementResearchConstruction50;
        public static AchievementsData AchievementResearchConstructionAll => DataStorage.AchievementResearchConstructionAll;

        public static AchievementsData AchievementResearchUpgrades50 => DataStorage.AchievementResearchUpgrades50;
        public static AchievementsData AchievementResearchUpgradesAll => DataStorage.AchievementResearchUpgradesAll;

        public static AchievementsData AchievementResearchAll => DataStorage.AchievementResearchAll;

    }
    #endregion

    #region Construction Tier

    public static TierData GetTier(ConstructionData construction)
    {
        // The first tier in storage order that lists the construction wins; with none listing it
        // the result is null.
        return DataStorage.Tiers.Find(i => i.Constructions.Contains(construction));
    }

    #endregion

    #region Messages

    public static UIConstructionProductionStatusConfig GetStatusMessageConfig(ProductionStatusMessageType messageType)
    {
        // Only terms of the status config type are considered; the first with the requested
        // message type is returned, or null if none match.
        return DataStorage.Terms
            .OfType<UIConstructionProductionStatusConfig>()
            .FirstOrDefault(i => i.ProductionStatusMessage == messageType);
    }

    #endregion

    #region Location

    public static List<LocationData> GetUnlockedLocations()
    {
        return DataStorage.Locations.FindAll(i => i.IsUnlocked);
    }

    public static LocationData GetLocationByPosition(float x, float y)
    {
        foreach (var locationData in DataStorage.Locations)
        {
            var locationDataBounds = locationData.Bounds;

            // Bounds are half-open: min is inside, min plus size is not; for min (0,0) and size
            // (10,10), x = 0 is inside and x = 10 is not, so a point on a shared edge belongs to
            // one location only.
            if (x >= locationDataBounds.min.x && x < locationDataBounds.min.x + locationDataBounds.size.x &&
                y >= locationDataBounds.min.y && y < locationDataBounds.min.y + locationDataBounds.size.y)
            {
                // If bounds overlap, the first location in storage order is returned.
                return locationData;
            }
        }

        // Positions outside every location's bounds give null.
        return null;
    }

    public static class Locations
    {
        public static LocationData Master => DataStorage.MasterLocation;
    }

    #endregion

    #region QuestUIEvenType

    public static class QuestUIEventTypes
    {
        public static QuestUIEventType OpenBuildMenu => DataStorage.QuestUIEventTypeOpenBuildMenu;
        public static QuestUIEventType OpenResearchMenu => DataStorage.QuestUIEventTypeOpenResearchMenu;
        public static QuestUIEventType CameraMove => DataStorage.QuestUIEventTypeCameraMove;
        public static QuestUIEventType CameraZoom => DataStorage.QuestUIEventTypeCameraZoom;
        public static QuestUIEventType MoveToMissionClick => DataStorage.QuestUIEventTypeMoveToMissionClick;
        public static QuestUIEventType ClickToSteamIcon => DataStorage.QuestUIEventTypeClickToSteamIcon;
        public static QuestUIEventType ClickToDiscordIcon => DataStorage.QuestUIEventTypeClickToDiscordIcon;
    }

    #endregion

    #region GameSpeedStatus

    public static class GameSpeedStatuses
    {
        public static GameSpeedStatus Pause => DataStorage.GameSpeedStatusPause;
        public static GameSpeedStatus Speed1x => DataStorage.GameSpeedStatus1x;
        public static GameSpeedStatus Speed2x => DataStorage.GameSpeedStatus2x;
        public static GameSpeedStatus Speed3x => DataStorage.GameSpeedStatus3x;

    }

    #endregion

    #region StoriUrl

    public static Sprite GetCurrentStoreIconSprite()
    {
        // Always returns the one sprite held in the storage; no store is chosen here.
        return DataStorage.StoreGogIconSprite;
    }

    #endregion

    #region Settings

    public static class Settings
    {
        public static Setting SharingData => DataStorage.SettingSharingData;
    }

    #endregion

}
