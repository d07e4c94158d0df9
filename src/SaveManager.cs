/*
 * Reads and writes level saves as JSON in five numbered slot files under the persistent data path,
 * keeping the active slot through EnvConfig. Save gathers live state from DataManager and the
 * services found through ServiceLocator. Load starts from the bundled level1 default and returns
 * it whenever the slot's file is missing, unreadable, unversioned or older than 0.9.315. Otherwise
 * it backs the file up and runs MigrationService over it. Helpers build slot previews, delete
 * slots with their map files, prune maps no slot uses and move a legacy quicksave into slot 0.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Amulet.IO;
using CALLENEX.Quests;
using CALLENEX.Research;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public static class SaveManager {
    public const int SAVE_SLOTS = 5;

    private const int BACKUPS_PER_SAVE = 10;

    private const string LEGACY_QUICKSAVE_NAME = "quicksave.sav";
    private const string BACKUP_DIR_PATH = "_backup";
    private const string MAP_DIR_PATH = "Maps";
    private const string SAVENAME_PREFIX = "save_";
    private const string SAVENAME_POSTFIX = ".sav";

    /// <summary>
    /// Read and written through EnvConfig on every access, not cached in this class.
    /// </summary>
    private static int CurrentSaveSlot {
        get => EnvConfig.GetPPInt(EnvConfig.CURRENT_SAVE_SLOT);
        set => EnvConfig.SetPPInt(EnvConfig.CURRENT_SAVE_SLOT, value);
    }
    
    private static string LegacyQuickSavePath => Path.Combine(Application.persistentDataPath, LEGACY_QUICKSAVE_NAME);

    /// <summary>
    /// Slot 2, for example, maps to save_2.sav in the persistent data directory.
    /// </summary>
    public static string GetSavePath(int saveSlot) {
        return Path.Combine(Application.persistentDataPath, $"{SAVENAME_PREFIX}{saveSlot}{SAVENAME_POSTFIX}");
    }
    
    /// <summary>
    /// Returns true as soon as any of slots 0 to 4 has a file.
    /// </summary>
    public static bool IsSaveExist() {
        for (int i = 0; i < SAVE_SLOTS; i++) {
            if (IsSaveExist(i)) {
                return true;
            }
        }

        return false;
    }
    
    public static bool IsSaveExist(int saveSlot) {
        return FileRing.Exists(GetSavePath(saveSlot));
    }
    
    public static void SetCurrentSaveSlot(int saveSlot) {
        CurrentSaveSlot = saveSlot;
    }
    
    /// <summary>
    /// Serializes the whole level in one piece and writes it to the currently selected slot's path.
    /// </summary>
    public static void Save() {
        var save = BuildLevelSaveObject();

        string jsonSave = JsonConvert.SerializeObject(save);

        FileRing.Write(GetSavePath(CurrentSaveSlot), jsonSave);
    }

    /// <summary>
    /// Moves a legacy quicksave into slot 0 if needed, then returns the migrated default level.
    /// </summary>
    public static LevelSaveSchema FirstLoadDefault() {
        MigrationFiles();
        return LoadDefaultSave();
    }
    
    /// <summary>
    /// The bundled level1 config is migrated from its own stored version, so the default matches
    /// the current schema just as a loaded save does.
    /// </summary>
    public static LevelSaveSchema LoadDefaultSave() {
        var defaultSave =
            JsonConvert.DeserializeObject<LevelSaveSchema>(
                Resources.Load<TextAsset>("Configs/LevelConfigs/level1").text);
        
        
        var version = new Version(defaultSave.System.Version);

        ServiceLocator.Current.Get<MigrationService>().Migrate(version, ref defaultSave);
        
        return defaultSave;
    }

    public static LevelSaveSchema Load() {
        // The default is built first because every fallback branch below returns it instead of the
        // save.
        var defaultSave = LoadDefaultSave();
        var saveSlot = CurrentSaveSlot;
        
        if (!IsSaveExist(saveSlot)) {
            return defaultSave;
        }
        
        var jsonSave = FileRing.Read(GetSavePath(saveSlot));

        // A read whose status is not OK falls back to the default level instead of parsing the
        // returned text.
        if (FileRing.GetLatestStatus() != IOOperationStatus.OK) {
            return defaultSave;
        }


        var save = JsonConvert.DeserializeObject<LevelSaveSchema>(jsonSave);

       
        // A save without a version string cannot be matched to migrations, so the default is used
        // instead.
        if (string.IsNullOrEmpty(save.System.Version)) {
            return defaultSave;
        }
        
        var gameVersion = new Version(Application.version);
        var saveVersion = new Version(save.System.Version);
        var minVersion = new Version("0.9.315");
        
        // The backup is taken before the minimum-version check, so a save discarded below for
        // being too old still keeps a copy.
        BackupSave(saveSlot);
        
        if (saveVersion.CompareTo(minVersion) < 0) {
            return defaultSave; // если версия сейва меньше того была миграция
        }
        
        // For example, a 1.3.0 save with a scenario registered at 1.4.0 has that migration applied
        // before it is returned.
        ServiceLocator.Current.Get<MigrationService>().Migrate(saveVersion, ref save);
        
        return save;
    }

    /// <summary>
    /// The old quicksave.sav is moved to slot 0, and slot 0 made current, only when no slot has a
    /// save, so existing slot saves are not overwritten.
    /// </summary>
    private static void MigrationFiles() {
        var isSaveExist = IsSaveExist();
        var isLegacyQuickSaveExist = FileRing.Exists(LegacyQuickSavePath);

        if (!isSaveExist && isLegacyQuickSaveExist) {
            FileRing.Move(LegacyQuickSavePath, GetSavePath(0));
            SetCurrentSaveSlot(0);
        }
    }
    
    private static void BackupSave(int saveSlot) {
        try {
            var backupDirPath = Path.Combine(Application.persistentDataPath, BACKUP_DIR_PATH);
            var saveFilePath = GetSavePath(saveSlot);
            var targetFileBaseName = $"{SAVENAME_PREFIX}{saveSlot}";
            // Backup names follow save_<slot>_<yyyyMMddHHmmss>.bak. Two backups of one slot within
            // the same second share a name, and the copy overwrites.
            var backupFilePath = $"{Path.Combine(backupDirPath, targetFileBaseName)}_{DateTime.Now:yyyyMMddHHmmss}.bak";


            if (!FileRing.Exists(saveFilePath)) {
                return;
            }
            
            // Each I/O step is checked through its latest status, and the backup stops at the
            // first failure before any old backups are pruned.
            DirRing.Create(backupDirPath);
            if (DirRing.GetLatestStatus() != IOOperationStatus.OK) {
                return;
            }

            FileRing.Copy(saveFilePath, backupFilePath, isOverwrite: true);
            if (FileRing.GetLatestStatus() != IOOperationStatus.OK) {
                return;
            }


            // Keeps the ten most recently written backups of this slot and deletes the rest. Files
            // are matched by the save_<slot> text appearing anywhere in the name.
            var allFiles = DirRing.GetFiles(backupDirPath);
            var shouldBeDeleted = allFiles
                .Where(i => i.Name.Contains(targetFileBaseName))
                .OrderByDescending(x => x.LastWriteTime)
                .Skip(BACKUPS_PER_SAVE);

            foreach (var file in shouldBeDeleted) {
                file.Delete();
            }
        }
        catch (Exception e) {
            Debug.LogError($"[CALLENEX] Save backup could not be created. Error: {e}");
        }
    }


    /// <summary>
    /// Removes the slot's save file and the map file named by that save's seed.
    /// </summary>
    public static void DeleteSaveSlot(SavePreviewData savePreviewData) {
        FileRing.Delete(GetSavePath(savePreviewData.Slot));
        DeleteMap(savePreviewData.MapSeed);
    }
    
    private static void DeleteMap(int mapSeed) {
        FileRing.Delete(Path.Combine(Application.persistentDataPath, $"{MAP_DIR_PATH}/{mapSeed}.map"));
    }

    /// <summary>
    /// Deletes each file in Maps whose name without extension equals no preview entry's map seed.
    /// </summary>
    private static void DeleteUnusedMaps(List<SavePreviewData> previewData) {
        var saveMapsPath = Path.Combine(Application.persistentDataPath, MAP_DIR_PATH);

        foreach (var map in DirRing.GetFiles(saveMapsPath)) {
            var shouldRemove = true;
            var mapFileNameWithoutExtension = Path.GetFileNameWithoutExtension(map.Name);
            
            foreach (var saveData in previewData) {
                if (mapFileNameWithoutExtension == saveData.MapSeed.ToString()) {
                    shouldRemove = false;
                }
            }
            
            if (shouldRemove) {
                FileRing.Delete(map.FullName);
            }
        }
    }

    public static void EditorDeleteAllSavesFrom() {
        for (var i = 0; i < SAVE_SLOTS; i++) {
            FileRing.Delete(GetSavePath(i));
        }
    }
    
    public static List<SavePreviewData> GetSavePreviewData() {
        var savesPreviewData = new List<SavePreviewData>();
        
        for (int i = 0; i < SAVE_SLOTS; i++) {
            if (IsSaveExist(i)) {
                GetSaveSchemaForPreviewFromFile(i, out var questsSaveSchema, out var mapSeed);
                savesPreviewData.Add(new SavePreviewData {
                    Slot = i,
                    HasSave = true,
                    QuestsSaveSchema = questsSaveSchema,
                    MapSeed = mapSeed
                });
            }
            else {
                savesPreviewData.Add(new SavePreviewData {
                    Slot = i,
                    HasSave = false
                });
            }
        }
        
        // This runs after the previews are built, so every listing of previews keeps maps
        // referenced by an existing slot and removes the others.
        DeleteUnusedMaps(savesPreviewData);
        
        return savesPreviewData;
    }
    
    
    /// <summary>
    /// Parses the file into a JSON tree and converts only the Quests and System sections, so a
    /// preview never builds the full level. It reads with File.ReadAllText rather than FileRing.
    /// </summary>
    private static void GetSaveSchemaForPreviewFromFile(int saveSlot, out QuestsSaveSchema questsSaveSchema, out int mapSeed) {
        var saveObject = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(GetSavePath(saveSlot)));
            
        var questsObject = saveObject["Quests"];
        questsSaveSchema = questsObject.ToObject<QuestsSaveSchema>();
            
        var systemObject = saveObject["System"];
        var systemSaveSchema = systemObject.ToObject<SystemSaveSchema>();
        mapSeed = systemSaveSchema.MapSeed;
    }
    
    private static LevelSaveSchema BuildLevelSaveObject() {
        var save = new LevelSaveSchema {
            ID = "level1"
        };
        
        
        save.System.Version = Application.version;
        save.System.MapSeed = DataManager.GraphData.CurrentMapSeed;
        
        
        
        foreach (var (locationID, locationStorage) in DataManager.GraphData.GlobalStuffStorage) {
            foreach (var (stuffType, count) in locationStorage) {
                // Zero counts are skipped, so a location whose counts are all zero gets no entry
                // at all.
                if (count == 0) {
                    continue;
                }
                
                // Merges into existing entries, so all non-zero counts for one location end up in
                // one inner dictionary keyed by stuff ID.
                if (save.GlobalStuffStorage.ContainsKey(locationID)) {
                    if (save.GlobalStuffStorage[locationID].ContainsKey(stuffType.ID)) {
                        save.GlobalStuffStorage[locationID][stuffType.ID] = count;
                    }
                    else {
                        save.GlobalStuffStorage[locationID].Add(stuffType.ID, count);
                    }
                }
                else {
                    save.GlobalStuffStorage.Add(locationID, new Dictionary<string, int>{{stuffType.ID, count}});
                }
            }
        }
        

        save.Missions.LastActiveMission = DataManager.GraphData.CurrentLocation.ID;
        save.Missions.LogoPosition = new Vector2SaveSchema(DataManager.GraphData.LogoPosition);
        save.Missions.CameraLocationData = ServiceLocator.Current.Get<CameraManager>().ToSaveSchema();
        
        // Sorts each graph entity by type into nodes, links or resource zones. Links and zones
        // whose save schema comes back null are left out.
        foreach (var element in DataManager.GraphData.GraphEntities) {
            if (element is BaseNode node && node != null) {
                save.Nodes.Add(node.ToSaveSchema());
            }

            if (element is BaseLink link && link != null) {
                var saveLink = link.ToSaveSchema();
                if (saveLink != null) {
                    save.Links.Add(saveLink);
                }
            }

            if (element is BaseResourceZone resourceZone && resourceZone != null) {
                var saveResourceZone = resourceZone.ToSaveSchema();
                if (saveResourceZone != null) {
                    save.RenovationResourceZones.Add(saveResourceZone);
                }
            }
        }
        
        
        var questManager = ServiceLocator.Current.Get<QuestManager>();
        save.Quests = questManager.ToSaveSchema();
        save.Quests.IsKeyEventsOnlyQuestMode = questManager.IsKeyEventsOnlyQuestMode;
        
        save.Researches = ServiceLocator.Current.Get<ResearchManager>().ToSaveSchema();
        save.Weather = ServiceLocator.Current.Get<WeatherManager>().ToSaveSchema();
        
        var playerStatisticManager = ServiceLocator.Current.Get<PlayerStatisticManager>();
        // If no first launch is recorded, the first save stamps the current time, so the statistic
        // is present from then on.
        if (playerStatisticManager.SessionFirstLaunch == null) {
            playerStatisticManager.SetSessionFirstLaunch();
        }
        // ToSaveSchema also folds elapsed play time into the total, so every save updates the
        // stored time.
        save.PlayerStatistic = playerStatisticManager.ToSaveSchema();
        
        return save;
    }
}
