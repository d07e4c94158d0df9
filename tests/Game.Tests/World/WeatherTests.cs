/*
 * Tests the rain weather event. With a forester in the world, a cloud appears just outside the
 * location and drifts over. Under the cloud the forester gets the rain effect and half its
 * production time. A save and reload keep the cloud in place, and once it passes everything
 * returns. With no such building, no rain comes, and the saved timer restarts at 300 s.
 */
using System.IO;
using Game.Tests.Boot;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests.World
{
    public class WeatherTests
    {
        [Fact]
        public void Rain_drifts_over_the_renovation_building_gives_it_the_rain_effect_and_outlives_a_save()
        {
            // The forester research must be complete for the forester node. The timer at 1 s makes
            // the weather event due almost at once.
            WorldGame.Load(save =>
            {
                save.Researches.CompleteResearches.Add("research.forester");
                save.Nodes.Add(WorldGame.NodeSave("Forester_1", "construction.forester", 60, 150));
                // A lumberjack beside it, under the same cloud, has no rain effect in its config.
                save.Nodes.Add(WorldGame.NodeSave("Lumberjack_2", "construction.lumberjack", 66, 150));
                save.Weather.NextEventTimeLeft = 1f;
            });
            var forester = WorldGame.Node("Forester_1");
            var recipe = forester.Construction.Config.Recipes[0];
            // Production time without rain, the baseline for the halved and restored checks.
            var dryTime = forester.Construction.GetProductionTime(recipe);

            try
            {
                // FrameTime is set back to 1/60 s before the restart and in the finally block.
                WorldGame.Fast();
                var weather = Object.FindObjectOfType<WeatherManager>();
                Assert.True(EngineLoop.StepUntil(() => weather.GetComponentInChildren<RainWeatherObject>() != null, 10));
                // It starts outside the location (y 100 to 200), beyond the edge nearest the forester.
                Assert.InRange(weather.GetComponentInChildren<RainWeatherObject>().transform.position.y, 85f, 95f);

                Assert.True(EngineLoop.StepUntil(() => WorldGame.Effect(forester).a > 0f, 1000));
                // Under the rain, production time is exactly half of dryTime.
                Assert.Equal(dryTime / 2f, forester.Construction.GetProductionTime(recipe));
                Assert.Equal(0f, WorldGame.Effect(WorldGame.Node("Lumberjack_2")).a);

                // Saved by the hotkey under the rain and loaded after a restart: the cloud goes on.
                WorldGame.Input.OnQuickSave();
                // Taken after the save so it can be compared with the cloud's position after the
                // reload.
                var position = weather.GetComponentInChildren<RainWeatherObject>().transform.position;
                EngineLoop.FrameTime = 1f / 60f;
                GameBoot.Restart();
                GameBoot.ToMainMenu();
                WorldGame.LoadSlot();
                WorldGame.Fast();
                // Looked up again, since the reload replaces the nodes.
                forester = WorldGame.Node("Forester_1");
                var rain = Object.FindObjectOfType<WeatherManager>().GetComponentInChildren<RainWeatherObject>();
                Assert.True(Vector2.Distance(position, rain.transform.position) < 0.5f);
                Assert.True(WorldGame.Effect(forester).a > 0f);

                // It passes on: the effect leaves with it, then the cloud goes back to the pool.
                Assert.True(EngineLoop.StepUntil(() => WorldGame.Effect(forester).a == 0f, 1000));
                Assert.Equal(dryTime, forester.Construction.GetProductionTime(recipe));
                // The cloud is only deactivated, not destroyed, so the check looks at activeSelf.
                Assert.True(EngineLoop.StepUntil(() => !rain.gameObject.activeSelf, 1000));
                Assert.Equal("", GameBoot.Errors);
            }
            finally
            {
                EngineLoop.FrameTime = 1f / 60f;
            }
        }

        [Fact]
        public void Without_a_renovation_building_no_rain_comes_and_the_next_waits_the_shortest_cooldown()
        {
            WorldGame.Load(save => save.Weather.NextEventTimeLeft = 1f);
            // 120 frames at 1/60 s make 2 s, past the 1 s timer. The true argument makes the
            // search include inactive clouds too.
            EngineLoop.Step(120);
            Assert.Null(Object.FindObjectOfType<WeatherManager>().GetComponentInChildren<RainWeatherObject>(true));

            // Every location is open: 300 seconds.
            WorldGame.Input.OnQuickSave();
            var next = (float)JObject.Parse(File.ReadAllText(SaveManager.GetSavePath(0)))["Weather"]["NextEventTimeLeft"];
            // Allows up to 2 s to have run off the 300 s cooldown since the event was due.
            Assert.InRange(next, 298f, 300f);
            Assert.Equal("", GameBoot.Errors);
        }
    }
}
