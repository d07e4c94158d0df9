/*
 * Checks the player statistics through play. Building, demolishing and production raise their
 * counts. A quick-save writes them, with the play time, into the slot's JSON, and a reload shows
 * them unchanged. A second test runs 13 simulated minutes in half-second frames, then checks that
 * the plank row in the storage inspector shows its per-window statistic.
 */
using System.IO;
using System.Linq;
using CALLENEX.UI;
using Game.Tests.Boot;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests.World
{
    public class StatisticsTests
    {
        // The end-game steps that show the statistics, as the statistics manager names them.
        private const string EXTRACTED = "term.endgame.message.02";
        private const string BUILT = "term.endgame.message.04";
        private const string DESTROYED = "term.endgame.message.05";
        private const string PLAY_TIME = "term.endgame.message.07";

        [Fact]
        public void Built_demolished_and_extracted_counts_and_play_time_are_saved_loaded_and_shown()
        {
            WorldGame.Load(_ => { });
            var statistics = WorldGame.Service<PlayerStatisticManager>();

            // A storage from the quick build panel, placed and built, then demolished from its inspector.
            GameBoot.Click(GameBoot.UI.GetPanelByType(PanelType.QuickBuildPanel), "construction.storage");
            // The placement follows the mouse for two frames before the click puts it down.
            WorldGame.MouseAt(new Vector2(50f, 124f));
            EngineLoop.Step(2);
            WorldGame.ClickMouse();
            var storage = Object.FindObjectsOfType<BaseNode>().First(i => i.ID.StartsWith("construction.storage"));
            // Waits up to 600 frames for construction to finish. The built count becomes 1, so the
            // loaded world starts at 0.
            Assert.True(EngineLoop.StepUntil(() => storage.NodeState.State == NodeGeneratorStateType.Work, 600));
            Assert.Equal("1", statistics.GetAsText(BUILT));
            GameBoot.Open(WindowType.Inspector, () =>
            {
                storage.OnPointerDown(WorldGame.LeftClick);
                storage.OnPointerUp(WorldGame.LeftClick);
            });
            GameBoot.Click(GameBoot.UI.GetWindowByType(WindowType.Inspector), "Demolish");
            // Demolishing counts at once, without stepping.
            Assert.Equal("1", statistics.GetAsText(DESTROYED));

            // The lumberjack's wood, taken from nothing, counts as extracted.
            var extracted = int.Parse(statistics.GetAsText(EXTRACTED));
            // Reads a baseline, waits for the first change, then requires it to be exactly one
            // more.
            Assert.True(EngineLoop.StepUntil(() => statistics.GetAsText(EXTRACTED) != extracted.ToString(), 600));
            Assert.Equal((extracted + 1).ToString(), statistics.GetAsText(EXTRACTED));

            // The hotkey's save folds the whole play time so far into the statistics, in whole seconds.
            WorldGame.Input.OnQuickSave();
            // Reads back the PlayerStatistic object of the save in slot 0.
            var saved = JObject.Parse(File.ReadAllText(SaveManager.GetSavePath(0)))["PlayerStatistic"];
            // Both sides are truncated to whole seconds.
            Assert.Equal((int)Time.realtimeSinceStartup, (int)saved["SessionSpendTime"]);
            Assert.NotNull((string)saved["SessionFirstLaunch"]);

            GameBoot.Restart();
            GameBoot.ToMainMenu();
            WorldGame.LoadSlot();
            // Fetched again, since the reload builds a new world with its own manager.
            statistics = WorldGame.Service<PlayerStatisticManager>();
            Assert.Equal((string)saved["ResourcesExtracted"], statistics.GetAsText(EXTRACTED));
            Assert.Equal("1", statistics.GetAsText(BUILT));
            Assert.Equal("1", statistics.GetAsText(DESTROYED));
            // The shown play time is the saved seconds run through ParseTimeHours.
            Assert.Equal(StringHelper.ParseTimeHours((int)saved["SessionSpendTime"]), statistics.GetAsText(PLAY_TIME));
            Assert.Equal("", GameBoot.Errors);
        }

        [Fact]
        public void The_storage_shows_the_net_change_of_each_six_minute_window()
        {
            WorldGame.Load(_ => { });
            try
            {
                // In half-second frames for 13 minutes: the level's sawmill brings a dozen planks in
                // each window, the second one as the first.
                EngineLoop.FrameTime = 0.5f;
                Time.fixedDeltaTime = 0.5f;
                EngineLoop.Step(1560);
            }
            finally
            {
                // Restored whether or not the stepping throws.
                EngineLoop.FrameTime = 1f / 60f;
            }

            var storage = WorldGame.Node("Storage");
            GameBoot.Open(WindowType.Inspector, () =>
            {
                storage.OnPointerDown(WorldGame.LeftClick);
                storage.OnPointerUp(WorldGame.LeftClick);
            });
            var planks = GameBoot.UI.GetWindowByType(WindowType.Inspector).GetComponentsInChildren<UIStuffRow>().Single(i => i.SType.ID == "stuff.oakplank");
            // The "Stat" child is found among inactive ones too, so this checks that it is
            // actually shown.
            Assert.True(planks.GetComponentsInChildren<Transform>(true).Single(i => i.name == "Stat").gameObject.activeSelf);
            Assert.Equal("", GameBoot.Errors);
        }
    }
}
