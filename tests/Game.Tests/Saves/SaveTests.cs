/*
 * Tests of save slots, loading, migration and random map generation. The game is booted through
 * GameBoot and checked through the files SaveManager writes under Application.persistentDataPath.
 * Saves are compared as JSON text after Project removes keys that change with play time. Graph
 * writes the running game into spare slot 4 and reads it back, so it can be compared with a slot's
 * file. Load runs an action and steps frames until the loading screen has come and gone and the
 * graph lock is released. save130.json beside this source file is the version 1.3 save used by the
 * migration, slot display and fallback tests.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using CALLENEX.Input;
using CALLENEX.Quests;
using CALLENEX.TilemapDB;
using CALLENEX.UI;
using Game.Tests.Boot;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests.Saves
{
    public class SaveTests
    {
        /// <summary>
        /// Entity ID of a node in the default level; finding it shows the default level was loaded
        /// rather than a save, whose first node is Storage_1.
        /// </summary>
        private const string DEFAULT_STORAGE = "Storage_5d1c0e2a-6b7f-4f3e-9a41-0c2d8e7b1f10";

        private static InputManager Input => Object.FindObjectOfType<InputManager>();
        private static UIPauseMenu PauseMenu => GameBoot.Window<UIPauseMenu>(WindowType.PauseMenu);
        private static UIMainMenu MainMenu => GameBoot.Window<UIMainMenu>(WindowType.MainMenu);
        /// <summary>
        /// Read anew on each use, so every test can parse or change its own copy.
        /// </summary>
        private static string Save130 => File.ReadAllText(Path.Combine(Folder(), "save130.json"));

        /// <summary>
        /// CallerFilePath fills path with this source file's path at compile time, so the folder is
        /// where save130.json sits beside it.
        /// </summary>
        private static string Folder([CallerFilePath] string path = "") => Path.GetDirectoryName(path);

        /// <summary>
        /// Joins persistentDataPath with the given parts, e.g. FileIn("Maps", "77.map").
        /// </summary>
        private static string FileIn(params string[] path) => Path.Combine(new[] { Application.persistentDataPath }.Concat(path).ToArray());

        /// <summary>
        /// Reads the slot's file as written on disk, not the game held in memory.
        /// </summary>
        private static JObject Saved(int slot) => JObject.Parse(File.ReadAllText(SaveManager.GetSavePath(slot)));

        /// <summary>
        /// Runs act and steps until the game it starts has loaded: the loading screen came and went
        /// and the graph was unlocked. Random maps are generated on a worker thread, so this waits in
        /// real time.
        /// </summary>
        private static void Load(Action act)
        {
            // Searched including inactive objects, because the loading screen is hidden before the
            // load starts.
            var screen = GameBoot.UI.GetComponentsInChildren<Transform>(true).First(i => i.name == "LoadingScreen").gameObject;
            bool isShown = false, isDone = false;
            // Done only on an unlock that comes after the screen was seen and once it is hidden
            // again, so an unlock before the load begins does not end the wait.
            Action<bool> onLock = isLock => isDone |= !isLock && isShown && !screen.activeSelf;
            // Subscribed before act runs, so a lock change raised during act is not missed.
            GraphManager.OnGlobalChangesLockChange += onLock;
            act();
            var time = Stopwatch.StartNew();
            // Stops early on any logged exception, so a failed load ends at once with the errors
            // instead of waiting out the two minutes.
            while (!isDone && time.Elapsed < TimeSpan.FromMinutes(2) && !GameBoot.Errors.Contains("Exception"))
            {
                EngineLoop.Step();
                // Checked after each frame, so the screen counts as shown only if it was active at
                // the end of some frame.
                isShown |= screen.activeSelf;
            }

            // Removed so the handler does not outlive this wait.
            GraphManager.OnGlobalChangesLockChange -= onLock;
            Assert.True(isDone, "The game did not load. Errors:\n" + GameBoot.Errors);
        }

        /// <summary>
        /// A save as it reads, without what moves with play time.
        /// </summary>
        private static string Project(JObject save)
        {
            // Recursive descent finds these keys at any depth. ToList collects them first, so the
            // tree is not changed while SelectTokens still walks it.
            foreach (var token in save.SelectTokens("$..['SessionSpendTime','NextEventTimeLeft','FollowerProgress','Construction']").ToList())
            {
                // Each token's parent is its JProperty, so the key goes with its value.
                token.Parent.Remove();
            }

            return save.ToString();
        }

        /// <summary>
        /// The running graph as a save of it reads, saved aside in the spare slot 4.
        /// </summary>
        private static string Graph(int slot)
        {
            // Saving through slot 4 leaves the slot under test untouched. The current slot is set
            // back afterwards so later saves go to the right slot.
            SaveManager.SetCurrentSaveSlot(4);
            SaveManager.Save();
            SaveManager.SetCurrentSaveSlot(slot);
            var graph = Project(Saved(4));
            // The file is deleted so slot 4 stays empty for the slot listings other tests check.
            File.Delete(SaveManager.GetSavePath(4));
            return graph;
        }

        /// <summary>
        /// Reads the first active quest from the quest manager in memory, not from a file.
        /// </summary>
        private static string Quest() => Amulet.ServiceLocator.Current.Get<QuestManager>().ToSaveSchema().ActiveQuests[0].ID;

        /// <summary>
        /// The main tiles of every resource zone (the nested levels over them are drawn from these).
        /// </summary>
        private static byte[] Tiles()
        {
            var tilemap = Resources.Load<TilemapDB>("Data/TilemapDB");
            // The tiles of all zones over the union bounds, joined in zone order; two arrays are
            // equal only if every zone has the same tiles.
            return Object.FindObjectOfType<ResourceZoneManager>().ResourceZones.SelectMany(i => tilemap.GetTilesBlock(tilemap.UnionBounds, i.SiblingIndex)).ToArray();
        }

        [Fact]
        public void New_game_on_the_classic_map_plays_the_default_level_in_the_chosen_slot()
        {
            GameBoot.Start();
            GameBoot.ToMainMenu();
            // Starts a new classic map game in slot 1.
            GameBoot.NewGame(1);

            Assert.False(DataManager.GraphData.IsRandomMap);
            // 14 nodes, the same count a migrated 1.3 save ends with.
            Assert.Equal(14, DataManager.GraphData.GraphNodes.Count);
            Assert.NotNull(DataManager.GraphData.GetNodeByEntityID(DEFAULT_STORAGE));
            Input.OnQuickSave();
            // The quick save wrote one file in total, for slot 1 alone.
            Assert.Equal(new[] { SaveManager.GetSavePath(1) }, Directory.GetFiles(Application.persistentDataPath, "*.sav"));
            // A classic map is saved with seed -1.
            Assert.Equal(-1, (int)Saved(1)["System"]["MapSeed"]);
            Assert.Equal("", GameBoot.Errors);
        }

        [Fact]
        public void New_game_on_a_random_map_writes_the_map_of_its_seed_and_reads_it_back_on_load()
        {
            GameBoot.Start();
            GameBoot.ToMainMenu();
            // Taken before any game is generated, as the classic map for comparison.
            var classic = Tiles();
            var slot = GameBoot.Slot(2);
            // The second tab of the slot's map generation tabs selects a random map.
            slot.GetComponentsInChildren<UISliderTabs>(true).First(i => i.name == "MapGenerationTabs").GetElementByIndex(1).GetComponent<Button>().onClick.Invoke();
            Load(() => GameBoot.Click(slot, "NewGame"));

            var seed = DataManager.GraphData.CurrentMapSeed;
            var generated = Tiles();
            // A random map's seed is never negative, unlike the classic map's -1.
            Assert.True(seed >= 0);
            Assert.True(File.Exists(FileIn("Maps", seed + ".map")));
            // A map base reading the written map by its seed counts it as loaded.
            var mapBase = ScriptableObject.CreateInstance<TilemapDB>();
            // A fresh TilemapDB loads the written map by its seed alone.
            mapBase.Load(seed.ToString());
            Assert.True(mapBase.HasLoaded);
            Assert.NotEqual(classic, generated);
            Input.OnQuickSave();
            Assert.Equal(seed, (int)Saved(2)["System"]["MapSeed"]);

            GameBoot.Restart();
            GameBoot.ToMainMenu();
            // Resume reads the map back from its file.
            Load(() => GameBoot.Click(MainMenu, "Resume"));
            Assert.Equal(seed, DataManager.GraphData.CurrentMapSeed);
            Assert.Equal(generated, Tiles());

            // The generator's rule: the same seed gives the same map, another seed another map.
            var generator = Object.FindObjectOfType<GraphMapGenerator>();
            var zones = Object.FindObjectOfType<ResourceZoneManager>().ResourceZones;
            var schema = SaveManager.LoadDefaultSave();
            // Generating into the running zones overwrites their tiles, which Tiles then reads.
            generator.Generate(seed, zones, ref schema);
            Assert.Equal(generated, Tiles());
            // Uses seed - 1, or 1 when the seed is 0, so the other seed is never negative.
            generator.Generate(seed == 0 ? 1 : seed - 1, zones, ref schema);
            Assert.NotEqual(generated, Tiles());
            Assert.Equal("", GameBoot.Errors);
        }

        [Fact]
        public void A_map_generation_that_throws_ends_its_wait_with_the_error_logged()
        {
            GameBoot.Start();
            // The wait GraphManager runs the random map generation in, here with a generation that fails.
            var wait = (CustomYieldInstruction)Activator.CreateInstance(typeof(GraphManager).Assembly.GetType("WaitForThreadedTask"),
                (Action)(() => throw new InvalidOperationException("The map did not generate.")));
            IEnumerator Generate()
            {
                yield return wait;
            }

            // Started on the GameManager so Unity's frame loop drives the wait.
            Object.FindObjectOfType<GameManager>().StartCoroutine(Generate());
            // Passes once the exception's message is logged within MAX_FRAMES, i.e. the wait ends
            // with an error logged rather than hanging.
            Assert.True(EngineLoop.StepUntil(() => GameBoot.Errors.Contains("The map did not generate."), GameBoot.MAX_FRAMES));
        }

        [Fact]
        public void Saves_continue_quick_load_and_exits_keep_the_game_of_the_current_slot()
        {
            GameBoot.Start();
            GameBoot.ToMainMenu();
            GameBoot.NewGame(3);

            // Opening the build menu completes the first quest, which saves.
            Input.OnOpenBuildMenu();
            // The file written by the first quest's autosave already shows the next quest active.
            Assert.Equal("quest.main.02", (string)Saved(3)["Quests"]["ActiveQuests"][0]["ID"]);
            GameBoot.UI.CloseCurrentWindow();
            EngineLoop.Step(300);
            // Deleting the file first makes its return show that the quick save wrote it.
            File.Delete(SaveManager.GetSavePath(3));
            Input.OnQuickSave();
            Assert.True(SaveManager.IsSaveExist(3));

            // Exit to the main menu saves, then the default level runs behind the menu.
            File.Delete(SaveManager.GetSavePath(3));
            GameBoot.Open(WindowType.PauseMenu, Input.OnEscDown);
            GameBoot.Open(WindowType.MainMenu, () => GameBoot.Click(PauseMenu, "ExitToMainMenu"));
            var saved = Project(Saved(3));
            // The in-memory quests are back at the first quest, as the default level now runs
            // behind the menu.
            Assert.Equal("quest.main.01", Quest());

            Load(() => GameBoot.Click(MainMenu, "Resume"));
            // Resuming rebuilds exactly the game the exit saved.
            Assert.Equal(saved, Graph(3));
            Assert.Equal(14, DataManager.GraphData.GraphNodes.Count);

            // A quick load brings back the quick save, not what was played after it.
            GameBoot.Open(WindowType.PauseMenu, Input.OnEscDown);
            GameBoot.Click(PauseMenu, "QuickSave");
            // Time-dependent keys are removed by Project, so the comparison sees only play
            // progress.
            var quickSaved = Project(Saved(3));
            // Eight seconds: the lumberjack (four a piece) extracts at least once more.
            EngineLoop.Step(480);
            // Play after the quick save changed the running graph.
            Assert.NotEqual(quickSaved, Graph(3));
            // OnQuickLoad is passed as the action, so the wait covers the reload it starts.
            Load(Input.OnQuickLoad);
            // The quick save comes back, without the frames played after it.
            Assert.Equal(quickSaved, Graph(3));

            // Save and quit: the next start continues that game.
            File.Delete(SaveManager.GetSavePath(3));
            GameBoot.Open(WindowType.PauseMenu, Input.OnEscDown);
            GameBoot.Click(PauseMenu, "ExitToDesktop");
            // Exit to desktop wrote the save before leaving.
            Assert.True(SaveManager.IsSaveExist(3));
            GameBoot.Restart();
            GameBoot.ToMainMenu();
            // The Resume button shows after a restart because the current slot holds a save.
            Assert.True(MainMenu.GetComponentsInChildren<Button>(true).First(i => i.name == "Resume").gameObject.activeSelf);
            Assert.Equal("", GameBoot.Errors);
        }

        [Fact]
        public void Loading_a_1_3_save_backs_it_up_migrates_it_and_rebuilds_its_graph()
        {
            GameBoot.Start();
            // A second link runs to a node the save does not hold: it is dropped.
            var save130 = JObject.Parse(Save130);
            // The cloned link keeps its out node but now ends at Sawmill_2, which the save does
            // not hold.
            var lost = (JObject)save130["Links"][0].DeepClone();
            lost["InNodeID"] = "Sawmill_2";
            ((JArray)save130["Links"]).Add(lost);
            File.WriteAllText(SaveManager.GetSavePath(1), save130.ToString());
            GameBoot.ToMainMenu();
            var slot = GameBoot.Slot(1);
            Load(() => GameBoot.Click(slot, "Load"));

            // Exactly one backup of slot 1, byte for byte the file before migration.
            Assert.Equal(save130.ToString(), File.ReadAllText(Directory.GetFiles(FileIn("_backup"), "save_1_*.bak").Single()));
            // Reads the migrated game as it runs, through a save of it in slot 4.
            var save = (JObject)JToken.Parse(Graph(1));
            // Positions move from the old bounds of the master location to its new ones (100 up).
            Assert.Equal("1.4.0", (string)save["System"]["Version"]);
            Assert.Equal(new[] { "Storage_1:20,140", "Lumberjack_1:60,124", "Sawmill_1:40,132" },
                save["Nodes"].Take(3).Select(i => $"{i["ID"]}:{i["Position"]["X"]},{i["Position"]["Y"]}"));
            Assert.Equal(14, save["Nodes"].Count());
            // Only the original link survives; the one to the missing node is gone.
            Assert.Equal("Sawmill_1", (string)save["Links"].Single()["InNodeID"]);
            // Per-location stock values survive migration unchanged, e.g. 7 wood in the master
            // location.
            Assert.Equal(7, (int)save["GlobalStuffStorage"]["location.master"]["stuff.wood"]);
            Assert.Equal(6, (int)save["GlobalStuffStorage"]["location.mountains"]["stuff.oakplank"]);
            Assert.Equal("research.storage", (string)save["Researches"]["CompleteResearches"].Single());
            Assert.Equal(1, (int)save["Quests"]["ActiveQuests"].Single(i => (string)i["ID"] == "quest.main.03")["Objectives"][0]["Amount"]);
            // The camera and weather positions are moved like the nodes.
            Assert.Equal(150, (float)save["Missions"]["CameraLocationData"]["location.master"]["Position"]["Y"]);
            Assert.Equal(110, (float)save["Weather"]["ActiveObjects"].Single()["StartPosition"]["Y"]);
            Assert.Equal(12, (int)save["PlayerStatistic"]["ResourcesExtracted"]);
            var forest = Object.FindObjectOfType<ResourceZoneManager>().ResourceZones.First(i => i.Config.ID == "resourcezone.forest").SiblingIndex;
            // The migrated game's forest zone holds the tile at (102, 160) in the shared
            // TilemapDB.
            Assert.True(Resources.Load<TilemapDB>("Data/TilemapDB").HasTile(forest, 102, 160));
            Assert.Equal("", GameBoot.Errors);
        }

        [Fact]
        public void Browsing_slots_shows_what_each_holds_and_a_slot_is_deleted_only_on_the_alert_accept()
        {
            GameBoot.Start();
            // Slot 0 gets the 1.3 save unchanged.
            File.WriteAllText(SaveManager.GetSavePath(0), Save130);
            var hard = JObject.Parse(Save130);
            // Slot 2 becomes a hard mode game on a random map with seed 77 and the side arc
            // completed.
            hard["System"]["MapSeed"] = 77;
            hard["Quests"]["IsKeyEventsOnlyQuestMode"] = true;
            hard["Quests"]["CompletedArcs"] = new JArray("questarc.side");
            File.WriteAllText(SaveManager.GetSavePath(2), hard.ToString());
            Directory.CreateDirectory(FileIn("Maps"));
            File.WriteAllText(FileIn("Maps", "77.map"), "");
            // 5.map belongs to no save.
            File.WriteAllText(FileIn("Maps", "5.map"), "");
            GameBoot.ToMainMenu();

            // All slots, including inactive ones, read from the parent of slot 0.
            var slots = GameBoot.Slot(0).transform.parent.GetComponentsInChildren<UISelectSaveSlot>(true);
            // Joins the texts shown under InProgress, e.g. percentage, mode and map kind.
            string Shown(int slot) => string.Join("|", slots[slot].GetComponentsInChildren<TextMeshProUGUI>()
                .Where(i => i.transform.parent.name == "InProgress").Select(i => i.text));
            bool IsEmpty(UISelectSaveSlot slot) => slot.GetComponentsInChildren<Transform>(true).First(i => i.name == "Empty").gameObject.activeSelf;
            // Slots 1, 3 and 4 hold no save.
            Assert.Equal(new[] { false, true, false, true, true }, slots.Select(IsEmpty));
            Assert.Equal("25%|Normal|Classic map", Shown(0));
            // The two quests before the active one and the side arc's one quest, of eight.
            Assert.Equal("37%|Hard|Random map", Shown(2));
            // By the time the main menu shows, 5.map is gone and only the map of slot 2's seed is
            // left.
            Assert.Equal(new[] { FileIn("Maps", "77.map") }, Directory.GetFiles(FileIn("Maps")));

            var alert = GameBoot.UI.GetComponentsInChildren<UIAlert>(true).Single();
            GameBoot.Click(slots[2], "Delete");
            Assert.True(alert.gameObject.activeSelf);
            // Decline closes the alert and keeps the save.
            GameBoot.Click(alert, "Decline");
            Assert.True(SaveManager.IsSaveExist(2));
            GameBoot.Click(slots[2], "Delete");
            GameBoot.Click(alert, "Accept");
            Assert.False(SaveManager.IsSaveExist(2));
            // Deleting the slot also removes its map file.
            Assert.Empty(Directory.GetFiles(FileIn("Maps")));
            Assert.True(IsEmpty(slots[2]));
            // The other slot's save is left alone.
            Assert.True(SaveManager.IsSaveExist(0));
            Assert.Equal("", GameBoot.Errors);
        }

        [Fact]
        public void Resuming_an_emptied_current_slot_starts_the_default_level_there_and_deleting_an_empty_slot_does_nothing()
        {
            GameBoot.Start();
            File.WriteAllText(SaveManager.GetSavePath(0), Save130);
            GameBoot.ToMainMenu();
            GameBoot.NewGame(2);
            GameBoot.Open(WindowType.PauseMenu, Input.OnEscDown);
            GameBoot.Open(WindowType.MainMenu, () => GameBoot.Click(PauseMenu, "ExitToMainMenu"));
            var slot = GameBoot.Slot(2);
            // Slot 2 is both the current slot and the one deleted.
            GameBoot.Click(slot, "Delete");
            GameBoot.Click(GameBoot.UI.GetComponentsInChildren<UIAlert>(true).Single(), "Accept");
            // Back returns from the save selection to the main menu.
            GameBoot.Open(WindowType.MainMenu, () => GameBoot.Click(GameBoot.Window<UISelectSaveMenu>(WindowType.SelectSaveMenu), "Back"));
            Assert.False(SaveManager.IsSaveExist(2));

            // With the current slot emptied, Resume starts the default level there.
            Load(() => GameBoot.Click(MainMenu, "Resume"));
            Assert.NotNull(DataManager.GraphData.GetNodeByEntityID(DEFAULT_STORAGE));
            // The quick save goes to slot 2 again.
            Input.OnQuickSave();
            // Deleting slot 4, which holds no save, changes nothing and throws nothing.
            SaveManager.DeleteSaveSlot(new SavePreviewData { Slot = 4 });
            // Slot 4 stays empty, so only slots 0 and 2 hold saves.
            Assert.Equal(new[] { 0, 2 }, Enumerable.Range(0, SaveManager.SAVE_SLOTS).Where(SaveManager.IsSaveExist));
            Assert.Equal("", GameBoot.Errors);
        }

        [Fact]
        public void Loading_falls_back_to_the_default_level_for_a_too_old_versionless_or_unreadable_save_and_keeps_ten_backups()
        {
            GameBoot.Start();
            GameBoot.ToMainMenu();
            SaveManager.SetCurrentSaveSlot(0);
            var save = JObject.Parse(Save130);
            // Writes the save with the given version to slot 0 and returns the first node ID that
            // SaveManager.Load gives.
            string Loaded(string version)
            {
                save["System"]["Version"] = version;
                File.WriteAllText(SaveManager.GetSavePath(0), save.ToString());
                return SaveManager.Load().Nodes[0].ID;
            }

            // Version 0.9.314 is too old and falls back to the default level.
            Assert.Equal(DEFAULT_STORAGE, Loaded("0.9.314"));
            // The too-old save still gets one backup.
            Assert.Single(Directory.GetFiles(FileIn("_backup")));
            // 0.9.315 is recent enough for the save itself to load.
            Assert.Equal("Storage_1", Loaded("0.9.315"));
            Assert.Equal(DEFAULT_STORAGE, Loaded(""));
            // Falling back for an old or versionless save logs no error.
            Assert.Equal("", GameBoot.Errors);
            // FileShare.None keeps the file locked while Load tries to read it.
            using (new FileStream(SaveManager.GetSavePath(0), FileMode.Open, FileAccess.Read, FileShare.None))
            {
                Assert.Equal(DEFAULT_STORAGE, SaveManager.Load().Nodes[0].ID);
            }

            // The unreadable file falls back too, but logs an error tagged [Amulet.IO].
            Assert.Contains("[Amulet.IO]", GameBoot.Errors);

            // Twelve older backups of slot 0 and one of slot 1: slot 0 keeps its ten newest.
            Directory.Delete(FileIn("_backup"), true);
            Directory.CreateDirectory(FileIn("_backup"));
            foreach (var (name, day) in Enumerable.Range(1, 12).Select(i => ($"save_0_200001{i:00}000000.bak", i)).Append(("save_1_20000101000000.bak", 1)))
            {
                File.WriteAllText(FileIn("_backup", name), "");
                // Slot 0's backups get write times that grow with i. Slot 1's backup has the same
                // time as slot 0's oldest.
                File.SetLastWriteTime(FileIn("_backup", name), new DateTime(2000, 1, day));
            }

            // This load adds one more backup, so slot 0 has 13. Keeping the ten newest drops the
            // three oldest, i = 1 to 3.
            Loaded("1.4.0");
            var kept = Directory.GetFiles(FileIn("_backup")).Select(Path.GetFileName).ToList();
            // Ten of slot 0 plus the one of slot 1, which slot 0's pruning does not touch.
            Assert.Equal(11, kept.Count);
            Assert.DoesNotContain("save_0_20000103000000.bak", kept);
            Assert.Contains("save_0_20000104000000.bak", kept);
            Assert.Contains("save_1_20000101000000.bak", kept);
        }

        [Fact]
        public void A_legacy_quicksave_moves_to_slot_0_only_while_no_slot_holds_a_save()
        {
            // The legacy quick save file goes straight into the save folder that Start returns.
            var quickSave = Path.Combine(GameBoot.Start(), "quicksave.sav");
            File.WriteAllText(quickSave, Save130);
            File.WriteAllText(SaveManager.GetSavePath(3), Save130);
            GameBoot.Restart();
            GameBoot.ToMainMenu();
            // While slot 3 holds a save, the quick save is not moved.
            Assert.True(File.Exists(quickSave));
            // Nor is it copied into slot 0.
            Assert.False(SaveManager.IsSaveExist(0));

            File.Delete(SaveManager.GetSavePath(3));
            GameBoot.Restart();
            GameBoot.ToMainMenu();
            // Once no slot holds a save, the next start moves the quick save away.
            Assert.False(File.Exists(quickSave));
            Load(() => GameBoot.Click(MainMenu, "Resume"));
            // Resume loads the moved quick save, whose first node is Storage_1.
            Assert.NotNull(DataManager.GraphData.GetNodeByEntityID("Storage_1"));
            Assert.Equal("", GameBoot.Errors);
        }
    }
}
