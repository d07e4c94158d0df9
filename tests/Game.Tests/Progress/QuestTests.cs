/*
 * Tests that drive quest progress with quest manager events and UI clicks on a newly booted game.
 * They check the result through quest data, the quest panel's tracker counts, unlocked buttons,
 * cached achievements, analytics progression events and save files. Each test begins with
 * Play.NewGame, which boots, reaches the main menu, clears the recorded progression events and
 * starts a game in slot 0. Tracker and Counts read the tracker whose object name is the quest ID.
 * Every test ends by asserting GameBoot.Errors is empty, so any error logged during the run fails
 * it.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CALLENEX.Graph;
using CALLENEX.Quests;
using CALLENEX.UI;
using Game.Tests.Boot;
using GameAnalyticsSDK;
using UnityEngine;
using Xunit;
using static Game.Tests.Progress.Play;

namespace Game.Tests.Progress
{
    public class QuestTests
    {
        /// <summary>
        /// The counts that the tracker showing the quest gives its objectives, once its animations are done.
        /// </summary>
        private static string Counts(string questID)
        {
            // The 30 frames let the tracker catch up with the last event before its texts are
            // read. The result holds one token per "Count" text in child order, e.g. "1/1 0/2" for
            // a tracker with two shown objectives.
            EngineLoop.Step(30);
            return string.Join(" ", Texts(Tracker(questID), "Count"));
        }

        /// <summary>
        /// Single throws when the panel holds no tracker named by the ID or more than one, so
        /// reading a quest whose tracker was removed fails instead of giving empty counts.
        /// </summary>
        private static UIQuestPanelQuest Tracker(string questID) =>
            Panel(PanelType.QuestPanel).GetComponentsInChildren<UIQuestPanelQuest>().Single(i => i.name == questID);

        [Fact]
        public void The_main_arc_is_played_through_from_the_game_s_events_shown_in_the_panel()
        {
            // path is the save folder from GameBoot.Start, used later to find the autosave of slot
            // 0.
            var path = NewGame();
            // Taken before any switch, since Location always follows the current location.
            var master = Location;
            var mountains = Config<LocationData>("location.mountains");
            var sawmill = Config<ConstructionData>("construction.sawmill");
            var plank = Config<StuffType>("stuff.oakplank");
            Assert.Equal("0/1", Counts("quest.main.01"));
            // The locked Research button is the state that completing the first quest changes
            // further down.
            Assert.False(Button(Panel(PanelType.FunctionButtonsPanel), "Research").interactable);

            // A sawmill built now is kept for the quest that asks for it.
            Send(QuestEventType.Build, master, sawmill);
            // The first quest's count stays 0/1, because a build event does not meet its
            // objective.
            Assert.Equal("0/1", Counts("quest.main.01"));

            // Opening the build menu ends the first quest: it unlocks research, reports, autosaves.
            OpenBuildMenu();
            Assert.True(Quest("quest.main.01").IsComplete);
            Assert.True(Button(Panel(PanelType.FunctionButtonsPanel), "Research").interactable);
            // Exact equality on the whole cached string means this is the only achievement cached
            // so far.
            Assert.Equal("achievements.quest_first", PlayerPrefs.GetString(EnvConfig.ACHIEVEMENTS_UNLOCKED_CACHE));
            // The list was cleared by NewGame, so it holds just this completion and the next
            // quest's start, in that order.
            Assert.Equal(new[] { (GAProgressionStatus.Complete, "quest.main.01"), (GAProgressionStatus.Start, "quest.main.02") }, GameAnalytics.ProgressionEvents);
            Assert.True(File.Exists(Path.Combine(path, "save_0.sav")));
            // The first objective already reads 1/1 from the sawmill sent before the first quest
            // ended.
            Assert.Equal("1/1 0/2", Counts("quest.main.02"));

            // Planks collected by a storage and by a construction.
            Send(QuestEventType.Collect, master, plank);
            // One plank counts once toward the target of two.
            Assert.Equal("1/1 1/2", Counts("quest.main.02"));
            // The pillar's quick build button stays hidden until the second quest completes.
            Assert.False(Button(Panel(PanelType.QuickBuildPanel), "construction.pillar").gameObject.activeSelf);
            // This event carries two items, the plank that brings the count to two and the pillar
            // construction.
            Send(QuestEventType.Collect, master, plank, Config<ConstructionData>("construction.pillar"));
            Assert.True(Quest("quest.main.02").IsComplete);
            Assert.True(Button(Panel(PanelType.QuickBuildPanel), "construction.pillar").gameObject.activeSelf);

            // Links connected and cut, then the research that opens the side arc, whose hidden
            // objective is left out of its tracker.
            Send(QuestEventType.ConnectConstructions, null, Config<ConstructionData>("construction.storage"), sawmill);
            // By this disconnect the link quests have moved on, and the tracker of quest.main.04
            // is the one showing.
            Send(QuestEventType.DisconnectConstructions, null, sawmill, Config<ConstructionData>("construction.lumberjack"));
            Assert.Equal("0/1", Counts("quest.main.04"));
            Send(QuestEventType.Research, null, Config<CALLENEX.Research.ResearchConfigSO>("research.forester"));
            // The side quest's tracker shows a single count.
            Assert.Equal("0/1", Counts("quest.side.01"));
            Send(QuestEventType.ConnectTrainLink, master);
            Send(QuestEventType.ConnectWaterLink, master);

            // The mission quest's tracker jumps to the mountains, which counts as the move there
            // where a move to another mission zone does not.
            Send(QuestEventType.UI, Config<LocationData>("location.mountains.mission.01"), DataManager.QuestUIEventTypes.MoveToMissionClick);
            // The mission quest's tracker shows two objectives, neither met by the UI event sent
            // to a mission zone.
            Assert.Equal("0/1 0/1", Counts("quest.main.06"));
            // Switch waits until the location has changed and the fade has ended.
            Switch(() => GameBoot.Click(Tracker("quest.main.06"), "Location"));
            Assert.Equal(mountains, Location);
            // Only the move counts; the second objective waits for the send to the mission.
            Assert.Equal("1/1 0/1", Counts("quest.main.06"));
            Send(QuestEventType.SendToMission, mountains, plank);
            // quest.main.07 shows a target of five, which the next event does not reach.
            Assert.Equal("0/5", Counts("quest.main.07"));

            // Moving the sawmill onto its marker ends the side arc and its tracker.
            Send(QuestEventType.MoveConstruction, master, sawmill);
            // Lets the completed quests' trackers leave the panel before the panel is read.
            EngineLoop.Step(30);
            // Only the tracker of quest.main.07 remains.
            Assert.Equal(new[] { "quest.main.07" }, Panel(PanelType.QuestPanel).GetComponentsInChildren<UIQuestPanelQuest>().Select(i => i.name));
            // Six completions, quest.main.01 to quest.main.06, all recorded since NewGame cleared
            // the list.
            Assert.Equal(6, GameAnalytics.ProgressionEvents.Count(i => i.Status == GAProgressionStatus.Complete && i.Progression.StartsWith("quest.main")));
            Assert.Equal("", GameBoot.Errors);
        }

        [Fact]
        public void The_quest_panel_finds_objectives_and_keeps_its_short_view_and_the_autosaved_quest_across_a_restart()
        {
            NewGame();
            OpenBuildMenu();
            // The sawmill build gives quest.main.02 the objective marker that Find looks for.
            Send(QuestEventType.Build, Location, Config<ConstructionData>("construction.sawmill"));
            var marker = Object.FindObjectOfType<NodeObjective>();
            GameBoot.Click(Tracker("quest.main.02"), "Find");
            // 60 frames for the camera to reach the marker.
            EngineLoop.Step(60);
            // The cast drops the camera's z so only the plane position is compared.
            Assert.Equal(marker.GetCenter(), (Vector2)Cameras.VirtualCameraPosition);

            GameBoot.Click(Tracker("quest.main.02"), "Minimize");
            EngineLoop.Step(30);
            // Minimizing swaps the tracker's full view for its Mini button.
            Assert.True(Button(Tracker("quest.main.02"), "Mini").gameObject.activeSelf);

            GameBoot.Restart();
            GameBoot.ToMainMenu();
            GameBoot.Click(GameBoot.Window<UIMainMenu>(WindowType.MainMenu), "Resume");
            // The game has resumed once the graph lock is released and the quest panel is active.
            Assert.True(EngineLoop.StepUntil(() => !GraphManager.IsGlobalChangesLock && Panel(PanelType.QuestPanel).gameObject.activeSelf, GameBoot.MAX_FRAMES));
            EngineLoop.Step(30);
            var tracker = Tracker("quest.main.02");
            Assert.True(Button(tracker, "Mini").gameObject.activeSelf);
            // activeInHierarchy is used because Minimize may be active itself under an inactive
            // parent.
            Assert.False(Button(tracker, "Minimize").gameObject.activeInHierarchy);
            GameBoot.Click(tracker, "Mini");
            // The counts survive the restart, the sawmill's included, so they came from the
            // autosave.
            Assert.Equal("1/1 0/2", Counts("quest.main.02"));
            Assert.False(Button(tracker, "Mini").gameObject.activeSelf);
            Assert.Equal("", GameBoot.Errors);
        }

        [Fact]
        public void A_hidden_objective_listed_first_leaves_each_shown_count_to_its_own_objective()
        {
            NewGame();
            // The objective is inserted into the quest's data before the quest starts, so the
            // running quest is built with it first.
            Quest("quest.main.02").Objectives.Insert(0, new QuestObjectivesData { TargetEvent = new QuestEvent(QuestEventType.HiddenObjective, new List<string>()), TargetAmount = 0 });
            OpenBuildMenu();
            Send(QuestEventType.Collect, Location, Config<StuffType>("stuff.oakplank"));
            // The plank lands on the second shown count. The first shown count stays 0/1, as no
            // sawmill was built.
            Assert.Equal("0/1 1/2", Counts("quest.main.02"));
            Assert.Equal("", GameBoot.Errors);
        }

        [Fact]
        public void Hard_mode_counts_key_events_only()
        {
            NewGame(isHardMode: true);
            // The hard mode choice on the slot tab reaches the quest manager.
            Assert.True(Quests.IsKeyEventsOnlyQuestMode);
            Assert.Equal("0/1", Counts("quest.main.01"));

            // The build menu ends the first key quest, and the quests up to the next key one end with it.
            OpenBuildMenu();
            // In this mode the first key event also completes quest.main.02 and quest.main.03.
            Assert.True(Quest("quest.main.03").IsComplete);
            Assert.Equal("0/1", Counts("quest.main.04"));
            Send(QuestEventType.Research, null, Config<CALLENEX.Research.ResearchConfigSO>("research.forester"));
            // One research event completes quest.main.04 and carries the side arc to its end as
            // well.
            Assert.True(Quest("quest.side.01").IsComplete);
            Assert.Equal("0/5", Counts("quest.main.07"));
            Assert.Equal("", GameBoot.Errors);
        }
    }
}
