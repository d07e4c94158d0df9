/*
 * Drives the build menu through the player's own inputs on booted games. The tests check the
 * tiers, chains and construction buttons it shows, the hover details, the unlocking of
 * constructions by quest and research, and the cursor node a click spawns. SchemaButtons is the
 * shared way of reading the menu, and every test ends by requiring an empty error log.
 */
using System.Linq;
using CALLENEX.Research;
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

            // Clicking the sawmill chain changes the schema to two buttons, lumberjack then
            // sawmill. One frame is stepped before they are read.
            GameBoot.Click(menu, "construction.sawmill");
            EngineLoop.Step();
            var buttons = SchemaButtons(menu);
            Assert.Equal(new[] { "construction.lumberjack", "construction.sawmill" }, buttons.Select(i => i.CurrentConstruction.ID));

            // Hovering shows its cost against the stock, its time and upkeep.
            var sawmill = buttons[1];
            sawmill.GetComponent<UIBuildMenuButtonDetailsHover>().OnPointerEnter(Player.Left);
            Assert.True(Player.Child(menu, "Details").activeSelf);
            // The two cost rows' Count texts are compared in row order.
            Assert.Equal(new[] { "10/2", "20/1" }, Player.Child(menu, "Cost").GetComponentsInChildren<UIStuffRow>()
                .Select(i => Player.Child(i, "Count").GetComponent<TextMeshProUGUI>().text));
            Assert.True(Player.Child(menu, "Maintenance").activeSelf);

            // Reopened, the menu keeps the chain last picked.
            Player.Input.OnEscDown();
            // Thirty frames pass after Esc before the menu is opened again, so the reopen starts
            // from a closed menu.
            EngineLoop.Step(30);
            GameBoot.Open(WindowType.BuildMenu, () => Player.Input.OnOpenBuildMenu());
            EngineLoop.Step();
            Assert.Equal(new[] { "construction.lumberjack", "construction.sawmill" }, SchemaButtons(menu).Select(i => i.CurrentConstruction.ID));

            // Clicking the second schema button, the sawmill, must close the menu and add a
            // sawmill as the last graph node, still in the Cursor state.
            GameBoot.Click(SchemaButtons(menu)[1], "Button");
            EngineLoop.Step(30);
            Assert.False(menu.gameObject.activeSelf);
            Assert.Equal(NodeGeneratorStateType.Cursor, DataManager.GraphData.GraphNodes.Last().NodeState.State);
            Assert.Equal("construction.sawmill", DataManager.GraphData.GraphNodes.Last().Construction.Config.ID);
            Assert.Equal("", GameBoot.Errors);
        }

        [Fact]
        public void Locked_constructions_are_offered_once_their_quest_or_research_is_done_and_the_variant_switch_picks_among_a_chains_suppliers()
        {
            Player.NewHardGame();
            var menu = GameBoot.Window<UIBuildMenu>(WindowType.BuildMenu);
            var quickBuild = GameBoot.UI.GetPanelByType(PanelType.QuickBuildPanel);
            var research = Player.Config<ResearchConfigSO>("research.forester");
            Player.Input.OnSetGameSpeed3();

            // Reopens the menu, picks the sawmill chain and returns its first schema button, whose
            // variant switch holds that chain's suppliers.
            UIBuildMenuButton Suppliers()
            {
                GameBoot.Open(WindowType.BuildMenu, () => Player.Input.OnOpenBuildMenu());
                GameBoot.Click(menu, "construction.sawmill");
                EngineLoop.Step();
                return SchemaButtons(menu)[0];
            }

            // In hard mode the first look at the build menu completes the quests up to the one that unlocks
            // the pillar and the forester's research.
            Assert.False(Player.Child(quickBuild, "construction.pillar").activeSelf);
            var suppliers = Suppliers();
            Assert.True(Player.Child(quickBuild, "construction.pillar").activeSelf);
            // Two variants are expected. The second one switches the button to the forester, which
            // is not interactable until its research completes.
            var variants = suppliers.GetComponentsInChildren<UIBuildMenuButtonSwitcherButton>();
            Assert.Equal(2, variants.Length);
            variants[1].GetComponent<Button>().onClick.Invoke();
            Assert.Equal("construction.forester", suppliers.CurrentConstruction.ID);
            Assert.False(suppliers.GetComponent<Button>().interactable);
            Player.Input.OnEscDown();

            GameBoot.Open(WindowType.ResearchMenu, () => Player.Input.OnOpenResearchWindow());
            // Pressing the single research entry starts the forester research. The test then
            // steps, up to MAX_FRAMES, until the config reports it complete.
            GameBoot.UI.GetComponentsInChildren<UIResearchMenuItem>().Single().OnPointerDown(Player.Left);
            Player.Input.OnEscDown();
            Assert.True(EngineLoop.StepUntil(() => research.IsComplete, GameBoot.MAX_FRAMES));
            suppliers = Suppliers();
            suppliers.GetComponentsInChildren<UIBuildMenuButtonSwitcherButton>()[1].GetComponent<Button>().onClick.Invoke();
            Assert.True(suppliers.GetComponent<Button>().interactable);
            Assert.Equal("", GameBoot.Errors);
        }

        [Fact]
        public void A_first_look_at_the_build_menu_where_nothing_is_unlocked_yet_opens_it_with_no_chain()
        {
            Player.NewGame();
            // The forester is added to the mission location's constructions before the test
            // switches to that location through the second title bar shortcut.
            Player.Config<LocationData>("location.mountains.mission.01").Constructions.Add(Player.Config<ConstructionData>("construction.forester"));
            var titleBar = GameBoot.UI.GetPanelByType(PanelType.TitleBar);
            GameBoot.Click(titleBar, "Compass");
            Progress.Play.Switch(() => titleBar.GetComponentsInChildren<UILocationTitleBarShortcutButton>()[1].GetComponent<Button>().onClick.Invoke());

            GameBoot.Open(WindowType.BuildMenu, () => Player.Input.OnOpenBuildMenu());
            // On this first look nothing is unlocked, so the menu has to open with no chain button
            // at all.
            Assert.Empty(GameBoot.Window<UIBuildMenu>(WindowType.BuildMenu).GetComponentsInChildren<UIBuildMenuChainButton>());
            Assert.Equal("", GameBoot.Errors);
        }

        [Fact]
        public void A_chain_whose_buildings_feed_each_other_is_drawn_to_the_chain_s_depth()
        {
            Player.NewGame();
            var menu = GameBoot.Window<UIBuildMenu>(WindowType.BuildMenu);
            // The lumberjack gets an oakplank input of 5. The sawmill chain is then expected to
            // draw three levels deep, with a sawmill again below the lumberjack.
            Player.Config<ConstructionData>("construction.lumberjack").PinsIn.Add(new PinConfig(PinType.In, Player.Config<StuffType>("stuff.oakplank"), 5));

            GameBoot.Open(WindowType.BuildMenu, () => Player.Input.OnOpenBuildMenu());
            GameBoot.Click(menu, "construction.sawmill");
            EngineLoop.Step();
            Assert.Equal(new[] { "construction.sawmill", "construction.lumberjack", "construction.sawmill" }, SchemaButtons(menu).Select(i => i.CurrentConstruction.ID));
            Assert.Equal("", GameBoot.Errors);
        }

        /// <summary>
        /// Buttons whose Visual child is inactive are left out, so the array holds only the buttons
        /// the menu shows.
        /// </summary>
        private static UIBuildMenuButton[] SchemaButtons(UIBuildMenu menu) =>
            menu.GetComponentsInChildren<UIBuildMenuButton>().Where(i => Player.Child(i, "Visual").activeSelf).ToArray();
    }
}
