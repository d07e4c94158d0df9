/*
 * Plays the end of the game from a save whose final main quest is active and whose player
 * statistics are preset. The test sends the quest events that complete it, then steps frame by
 * frame. On each frame it records every location switch, with the fade and the camera position of
 * the frame before, and every new end-game message. It stops once the UI canvas is fully visible
 * again. Finally it checks the messages, the switches and that the locks are released.
 */
using System.Collections.Generic;
using System.Linq;
using CALLENEX.Quests;
using CALLENEX.UI;
using Game.Tests.Boot;
using TMPro;
using Tokyo.Fader;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests.World
{
    public class EndGameTests
    {
        [Fact]
        public void The_final_quest_plays_each_end_game_step_with_its_statistic_then_gives_the_game_back()
        {
            // The callback edits the save before it loads. Objectives 0 and 1 of quest.main.06
            // start active.
            WorldGame.Load(save =>
            {
                save.Quests.ActiveQuests.Add(new QuestsSaveSchema.ActiveQuestSchema
                {
                    ID = "quest.main.06", ArcID = "questarc.main",
                    Objectives = { new QuestsSaveSchema.ActiveQuestSchema.ActiveQuestObjectiveSchema { ID = 0 }, new QuestsSaveSchema.ActiveQuestSchema.ActiveQuestObjectiveSchema { ID = 1 } },
                });
                // The shown figures come from these: 120 extracted plus one produced during the
                // sequence shows as 121, and 5400 s is the saved 1:30:00.
                save.PlayerStatistic.ResourcesExtracted = 120;
                save.PlayerStatistic.LinksCreated = 9;
                save.PlayerStatistic.NodesBuilt = 7;
                save.PlayerStatistic.NodesDestroyed = 2;
                save.PlayerStatistic.SessionFirstLaunch = new System.DateTime(2026, 3, 14);
                save.PlayerStatistic.SessionSpendTime = 5400;
            });
            var quests = WorldGame.Service<QuestManager>();
            // The location the sequence starts in, and the one it returns to in the end.
            var master = DataManager.GraphData.CurrentLocation;
            var mountains = DataManager.GetConfig<LocationData>("location.mountains");
            var planks = DataManager.GetConfig<StuffType>("stuff.oakplank");
            var canvas = GameBoot.UI.GetComponent<CanvasGroup>();

            // Another quest of the arc ends nothing: the final one starts.
            quests.SendEvent(QuestEventType.UI, DataManager.QuestUIEventTypes.MoveToMissionClick, mountains);
            quests.SendEvent(QuestEventType.SendToMission, planks, mountains);
            EngineLoop.Step(60);
            Assert.True(DataManager.GetConfig<QuestDataSO>("quest.main.06").IsComplete);
            // The UI is still fully visible, so these events alone do not start the end game.
            Assert.Equal(1f, canvas.alpha);

            // Five plank collections at the starting location start the sequence within these
            // calls, with no stepping.
            for (var i = 0; i < 5; i++)
            {
                quests.SendEvent(QuestEventType.Collect, planks, master);
            }

            // The UI is hidden, the graph locked and the keys ignored until the sequence ends.
            Assert.Equal(0f, canvas.alpha);
            Assert.True(GraphManager.IsGlobalChangesLock);
            // Esc would open a window if it were not ignored.
            WorldGame.Input.OnEscDown();
            Assert.False(GameBoot.UI.HasOpenedWindow);

            var message = GameBoot.UI.GetComponentsInChildren<UIEndGameMessage>(true).Single();
            var text = message.GetComponent<TextMeshProUGUI>();
            var fader = Object.FindObjectOfType<TokyoFader>().GetComponent<Image>();
            var camera = WorldGame.Service<CameraManager>();
            var shown = new List<string>();
            var switches = new List<string>();
            var location = master;
            // Always holds the camera position from the previous frame, so a switch records where
            // the camera was before the frame that changed the location.
            Vector2 cameraAt = camera.VirtualCameraPosition;
            Assert.True(EngineLoop.StepUntil(() =>
            {
                // Each switch happens behind the full fade, after the camera's pan of the step before.
                if (DataManager.GraphData.CurrentLocation != location)
                {
                    location = DataManager.GraphData.CurrentLocation;
                    switches.Add($"{location.ID} at fade {fader.color.a} from {cameraAt}");
                }

                // Compared only with the last entry, so a text kept on screen for many frames is
                // recorded once.
                if (message.gameObject.activeSelf && shown.LastOrDefault() != $"{location.ID}: {text.text}")
                {
                    shown.Add($"{location.ID}: {text.text}");
                }

                cameraAt = camera.VirtualCameraPosition;
                return canvas.alpha == 1f;
            }, GameBoot.MAX_FRAMES));

            // The level's producers go on meanwhile: one more resource extracted; play time goes on
            // from the saved 1:30:00 by the time played since the start.
            Assert.Equal(new[]
            {
                "location.master: The plan is complete.", "location.master: Resources extracted: <size=48>121</size>",
                "location.master: Links created: <size=48>9</size>", "location.mountains: Buildings raised: <size=48>7</size>",
                "location.mountains: Buildings demolished: <size=48>2</size>",
                $"location.mountains: First launched: <size=48>{new System.DateTime(2026, 3, 14).ToShortDateString()}</size>",
            }, shown.Take(6));
            // The saved 5400 s plus the time played since start: anything from 01:30:00 to
            // 01:39:59 passes.
            Assert.Matches(@"^location\.mountains: Play time: <size=48>01:3\d:\d\d</size>$", shown[6]);
            Assert.Equal(7, shown.Count);
            // Two switches, both made at fade alpha 1. The first goes to the mountains with the
            // camera at (120, 145). The second goes back with the camera at (1880, 110).
            Assert.Equal(new[] { $"location.mountains at fade 1 from {new Vector2(120f, 145f)}", $"location.master at fade 1 from {new Vector2(1880f, 110f)}" }, switches);
            Assert.False(message.gameObject.activeSelf);
            Assert.Equal(0f, fader.color.a);
            Assert.False(GraphManager.IsGlobalChangesLock);
            // Once the sequence ends, Esc works again and opens the pause menu.
            GameBoot.Open(WindowType.PauseMenu, () => WorldGame.Input.OnEscDown());
            Assert.Equal("", GameBoot.Errors);
        }
    }
}
