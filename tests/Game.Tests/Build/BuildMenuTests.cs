using System.Linq;
using CALLENEX.UI;
using Game.Tests.Boot;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Build
{
    public class BuildMenuTests
    {
        [Fact]
        public void Build_menu_shows_the_tiers_unlocked_chains_details_on_hover_and_spawns_the_clicked_construction()
        {
            Player.NewGame();
            var menu = GameBoot.Window<UIBuildMenu>(WindowType.BuildMenu);

            GameBoot.Open(WindowType.BuildMenu, () => Player.Input.OnOpenBuildMenu());
            EngineLoop.Step();

            // One tier is unlocked; the pillar waits for a quest and the forester for its research and tier.
            Assert.Single(menu.GetComponentsInChildren<UISliderTabsElement>());
            Assert.Equal(new[] { "construction.storage", "construction.lumberjack", "construction.sawmill" },
                menu.GetComponentsInChildren<UIBuildMenuChainButton>().Select(i => i.name));
            Assert.Equal(new[] { "construction.storage" }, SchemaButtons(menu).Select(i => i.CurrentConstruction.ID));

            GameBoot.Click(menu, "construction.sawmill");
            EngineLoop.Step();
            var buttons = SchemaButtons(menu);
            Assert.Equal(new[] { "construction.lumberjack", "construction.sawmill" }, buttons.Select(i => i.CurrentConstruction.ID));

            // Hovering shows its cost against the stock, its time and upkeep.
            var sawmill = buttons[1];
            sawmill.GetComponent<UIBuildMenuButtonDetailsHover>().OnPointerEnter(Player.Left);
            Assert.True(Player.Child(menu, "Details").activeSelf);
            Assert.Equal(new[] { "10/2", "20/1" }, Player.Child(menu, "Cost").GetComponentsInChildren<UIStuffRow>()
                .Select(i => Player.Child(i, "Count").GetComponent<TextMeshProUGUI>().text));
            Assert.True(Player.Child(menu, "Maintenance").activeSelf);

            // Reopened, the menu keeps the chain last picked.
            Player.Input.OnEscDown();
            EngineLoop.Step(30);
            GameBoot.Open(WindowType.BuildMenu, () => Player.Input.OnOpenBuildMenu());
            EngineLoop.Step();
            Assert.Equal(new[] { "construction.lumberjack", "construction.sawmill" }, SchemaButtons(menu).Select(i => i.CurrentConstruction.ID));

            GameBoot.Click(SchemaButtons(menu)[1], "Button");
            EngineLoop.Step(30);
            Assert.False(menu.gameObject.activeSelf);
            Assert.Equal(NodeGeneratorStateType.Cursor, DataManager.GraphData.GraphNodes.Last().NodeState.State);
            Assert.Equal("construction.sawmill", DataManager.GraphData.GraphNodes.Last().Construction.Config.ID);
            Assert.Equal("", GameBoot.Errors);
        }

        private static UIBuildMenuButton[] SchemaButtons(UIBuildMenu menu) =>
            menu.GetComponentsInChildren<UIBuildMenuButton>().Where(i => Player.Child(i, "Visual").activeSelf).ToArray();
    }
}
