using System.Collections.Generic;
using System.Linq;
using CALLENEX.Audio;
using CALLENEX.SoundText;
using CALLENEX.UI;
using Game.Tests.Boot;
using TMPro;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests.World
{
    public class SoundTextTests
    {
        [Fact]
        public void A_working_construction_pops_its_sound_text_over_it_until_it_is_paused()
        {
            WorldGame.Load(_ => { });
            var lumberjack = WorldGame.Node("Lumberjack");
            var manager = Object.FindObjectOfType<SoundTextManager>();
            SoundTextItem Shown() => manager.GetComponentsInChildren<SoundTextItem>().FirstOrDefault();

            // A recipe started sets its status to normal: its word comes up beside it and fades in.
            Assert.True(EngineLoop.StepUntil(() => Shown() != null, 600));
            var item = Shown();
            var text = item.GetComponentInChildren<TextMeshPro>();
            Assert.Same(lumberjack.Construction, item.Construction);
            Assert.Equal("Knock!", text.text);
            Assert.True(Vector2.Distance(item.transform.position, lumberjack.NodeRect.center) < 4f);
            Assert.True(EngineLoop.StepUntil(() => text.alpha == 1f, 300));

            // Paused from its inspector meanwhile, it lets the word fade out and go, and shows it no more.
            GameBoot.Open(WindowType.Inspector, () =>
            {
                lumberjack.OnPointerDown(WorldGame.LeftClick);
                lumberjack.OnPointerUp(WorldGame.LeftClick);
            });
            GameBoot.Click(GameBoot.UI.GetComponentsInChildren<UITogglesInspectorWidgetElement>().Single(), "Tab");
            Assert.Equal(ProductionStatusType.Paused, lumberjack.Construction.ProductionStatus);
            Assert.True(EngineLoop.StepUntil(() => !item.gameObject.activeSelf, 300));
            Assert.Equal(0f, text.alpha);
            Assert.False(EngineLoop.StepUntil(() => Shown() != null, 600));
            Assert.Equal("", GameBoot.Errors);
        }

        [Fact]
        public void A_construction_working_recipe_after_recipe_keeps_its_word_going()
        {
            WorldGame.Load(_ => { });
            var lumberjack = WorldGame.Node("Lumberjack").Construction;
            var manager = Object.FindObjectOfType<SoundTextManager>();
            bool Shown() => manager.GetComponentsInChildren<SoundTextItem>().Any(i => i.Construction == lumberjack);
            Assert.True(EngineLoop.StepUntil(Shown, 600));

            // Each new recipe, every 4 s, reports the normal status again.
            Assert.False(EngineLoop.StepUntil(() => !Shown(), 60 * 15));
            Assert.Equal(ProductionStatusType.Normal, lumberjack.ProductionStatus);
            Assert.Equal("", GameBoot.Errors);
        }

        [Fact]
        public void Two_constructions_starting_together_with_the_same_word_each_sound_it_where_it_shows()
        {
            var sounds = new List<Vector3>();
            WorldGame.Load(save =>
            {
                save.Nodes.Add(WorldGame.NodeSave("Lumberjack_2", "construction.lumberjack", 66, 150));
                Resources.Load<AudioBridge>("Data/AudioBridge").OnClipNeedPlayWithPos += (_, at) => sounds.Add(at);
            });
            var manager = Object.FindObjectOfType<SoundTextManager>();

            // Both lumberjacks start their next recipe in the same frame: a word each, of the same asset.
            Assert.True(EngineLoop.StepUntil(() => manager.GetComponentsInChildren<SoundTextItem>().Length == 2, 600));
            var items = manager.GetComponentsInChildren<SoundTextItem>();
            Assert.NotSame(items[0].Construction, items[1].Construction);
            Assert.Same(items[0].AnimationCommand, items[1].AnimationCommand);
            // Other constructions sound their words too, so each of these two is looked for where it shows.
            var spots = items.Select(i => (Vector2)i.transform.position).ToArray();
            Assert.True(EngineLoop.StepUntil(() => spots.All(spot => sounds.Any(at => Vector2.Distance(at, spot) < 0.01f)), 90));
            Assert.Equal("", GameBoot.Errors);
        }
    }
}
