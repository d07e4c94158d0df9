/*
 * Drives single nodes of a booted game through player input: dragging a node with its links, the
 * inspector's widgets and toggles, a pillar's live stock after another construction was inspected,
 * and demolition. Inspect clicks a node and steps until the inspector opens. Count, Widgets and
 * AssertEnds read back an inspector row, the widget types and a link's spline ends. Each test
 * finishes with an empty error log.
 */
using System.Linq;
using CALLENEX.UI;
using Dreamteck.Splines;
using Game.Tests.Boot;
using Game.Tests.Links;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Build
{
    public class NodeTests
    {
        [Fact]
        public void A_node_dragged_to_a_free_place_takes_its_links_along_and_one_dropped_onto_another_node_goes_back()
        {
            Player.NewGame();
            var storage = Player.Node(Player.STORAGE);
            var link = storage.PinsList.SelectMany(i => i.Links).Single();

            // The drag moves the mouse through these world points. The node is expected at (48,
            // 132.5), not at the last point (50, 131).
            Player.Drag(storage, new Vector2(22f, 138.5f), new Vector2(40f, 134f), new Vector2(50f, 131f));
            EngineLoop.Step();
            Assert.Equal(new Vector3(48f, 132.5f), storage.transform.position);
            // Both ends of the storage's only link must follow the node to its new place.
            AssertEnds(link);

            // Dropped onto the sawmill, it slides back to where the drag began, changes locked meanwhile.
            Player.Drag(storage, new Vector2(50f, 131f), new Vector2(31f, 131f));
            // Right after the drop onto the sawmill, the node overlaps it and global changes are
            // locked. The 30 frames that follow cover the slide back, after which both flags are
            // clear.
            Assert.True(storage.IsOverlap);
            Assert.True(GraphManager.IsGlobalChangesLock);
            EngineLoop.Step(30);
            Assert.Equal(new Vector3(48f, 132.5f), storage.transform.position);
            Assert.False(storage.IsOverlap);
            Assert.False(GraphManager.IsGlobalChangesLock);
            AssertEnds(link);
            Assert.Equal("", GameBoot.Errors);
        }

        [Fact]
        public void The_inspector_shows_the_widgets_of_the_clicked_construction_with_its_state_and_pauses_and_resumes_it()
        {
            Player.NewGame();
            var inspector = GameBoot.Window<UIInspector>(WindowType.Inspector);
            var sawmill = Player.Node(Player.SAWMILL).Construction;

            Inspect(sawmill.BaseNode);
            Assert.Equal(new[] { "WarningWidget", "RecipeWidget", "NodeStorageWidget", "MaintenanceWidget", "TogglesWidget" }, Widgets(inspector));
            Assert.Equal(sawmill.Config.LocTerm(), Player.Child(inspector, "Title").GetComponent<Localize>().Term);
            // The slider value is the maintenance time left over 180, so 90 left would read 0.5.
            // It is compared to three decimal places.
            Assert.Equal(sawmill.MaintenanceTimeLeft.Value / 180f, Player.Child(inspector, "MaintenanceWidget").GetComponentInChildren<Slider>().value, 3);
            // The wood row reads the sawmill's current IncomeStorage count over 5.
            Assert.Equal($"{sawmill.IncomeStorage[Player.Config<StuffType>("stuff.wood")]}/5", Count(inspector, "stuff.wood"));

            // The pause toggle stops production and says so; switched back, production goes on.
            var pause = Player.Child(inspector, "TogglesWidget").GetComponent<UITogglesInspectorWidget>();
            // Tab picks a toggle side by its term. The on side of the pause toggle sets the status
            // to Paused and shows the paused term in the warning widget.
            Player.Tab(pause, "term.on").OnClick();
            EngineLoop.Step();
            Assert.Equal(ProductionStatusType.Paused, sawmill.ProductionStatus);
            Assert.Equal("Terms/term.status.paused", Player.Child(inspector, "WarningWidget").GetComponentInChildren<Localize>().Term);
            Player.Tab(pause, "term.off").OnClick();
            EngineLoop.Step();
            Assert.NotEqual(ProductionStatusType.Paused, sawmill.ProductionStatus);

            // A storage shows its stock by tier; a mission node offers its way there and cannot be demolished.
            Inspect(Player.Node(Player.STORAGE));
            Assert.Equal(new[] { "StorageWidget" }, Widgets(inspector));
            // Only the start of the text is checked: the storage's stock followed by the slash.
            Assert.StartsWith($"{Player.Stock("stuff.oakplank")}/", Count(inspector, "stuff.oakplank"));
            Assert.True(Player.Child(inspector, "Demolish").activeSelf);
            Inspect(Player.Node(Player.MOUNTAINS));
            Assert.Contains("TopButtonsWidget", Widgets(inspector));
            Assert.Equal("Terms/term.gotomission", Player.Child(inspector, "TopButtonsWidget").GetComponentInChildren<Localize>().Term);
            Assert.False(Player.Child(inspector, "Demolish").activeSelf);
            Assert.Equal("", GameBoot.Errors);
        }

        [Fact]
        public void A_pillar_inspected_after_another_construction_shows_each_stuff_once_with_its_live_count()
        {
            // Builds a save by hand with a storage, a sawmill, and a pillar holding 3 oak planks
            // and linked to the storage for oakplank, then loads it.
            var save = LinkSave.New();
            save.Node("S", "storage", 30, 140);
            save.Node("M", "sawmill", 22, 140);
            save.Node("P", "pillar", 26, 134).OutcomeStorage = new() { ["stuff.oakplank"] = 3 };
            save.Link("P", "S", "oakplank");
            LinkSave.Load(save);
            // The Out part of the inspector's storage widget is found once here and read again
            // after the inspector has switched nodes.
            var stock = Player.Child(Player.Child(GameBoot.Window<UIInspector>(WindowType.Inspector), "NodeStorageWidget").transform, "Out");
            var pillar = Player.Node("P").Construction;
            var plank = Player.Config<StuffType>("stuff.oakplank");

            Inspect(Player.Node("M"));
            Inspect(pillar.BaseNode);
            // Waits up to ten seconds of frames for the pillar's planks to fall from 3 to 1. Its
            // row must then read 1/5 exactly once.
            Assert.True(EngineLoop.StepUntil(() => pillar.OutcomeStorage[plank] == 1, 60 * 10));
            Assert.Equal(new[] { "1/5" }, stock.GetComponentsInChildren<UIStuffRow>().Where(i => i.SType == plank)
                .Select(i => Player.Child(i, "Count").GetComponent<TextMeshProUGUI>().text));
            Assert.Equal("", GameBoot.Errors);
        }

        [Fact]
        public void A_forester_offers_toggles_that_switch_its_renovation_and_mining_from_the_state_it_has()
        {
            Player.NewGame();
            // Place steps through the whole construction. A null return would make .Construction
            // throw, which ends the test.
            var forester = GameBoot.Place(Player.Config<ConstructionData>("construction.forester"), new Vector2(40f, 108f)).Construction;

            Inspect(forester.BaseNode);
            var toggles = GameBoot.Window<UIInspector>(WindowType.Inspector).GetComponentsInChildren<UITogglesInspectorWidgetElement>();
            Assert.Equal(new[] { "Terms/term.renovation", "Terms/term.mining", "Terms/term.pause" },
                toggles.Select(i => Player.Child(i, "Label").GetComponent<Localize>().Term));

            // Renovation starts on, so its "on" side changes nothing; mining starts off.
            Player.Tab(toggles[0], "term.on").OnClick();
            Assert.True(forester.ToSaveSchema().IsEnableRenovation);
            Player.Tab(toggles[0], "term.off").OnClick();
            Player.Tab(toggles[1], "term.on").OnClick();
            var state = forester.ToSaveSchema();
            Assert.False(state.IsEnableRenovation);
            Assert.True(state.IsEnableMining);
            Assert.Equal("", GameBoot.Errors);
        }

        [Fact]
        public void Demolishing_takes_away_the_node_and_its_links_gives_back_its_cost_and_leaves_no_window_open()
        {
            Player.NewGame();
            var inspector = GameBoot.Window<UIInspector>(WindowType.Inspector);
            var sawmill = Player.Node(Player.SAWMILL);
            // The links are collected before demolition so they can be checked afterwards; a
            // destroyed engine object tests as false, which the !i and Assert.False checks rely
            // on.
            var links = sawmill.PinsList.SelectMany(i => i.Links).ToList();

            Inspect(sawmill);
            GameBoot.Click(inspector, "Demolish");
            EngineLoop.Step(30);
            Assert.False(sawmill);
            // Exactly two of the sawmill's links must be destroyed.
            Assert.Equal(2, links.Count(i => !i));
            Assert.Null(Player.Node(Player.SAWMILL));
            Assert.Equal(12, Player.Stock("stuff.wood"));
            Assert.Equal(21, Player.Stock("stuff.stone"));
            Assert.False(inspector.gameObject.activeSelf);

            // With no window left open, Esc opens the pause menu.
            Assert.False(GameBoot.UI.HasOpenedWindow);
            // Esc reaches the pause menu only because no window is open. Open throws a timeout if
            // the menu never opens.
            GameBoot.Open(WindowType.PauseMenu, () => Player.Input.OnEscDown());
            Assert.Equal("", GameBoot.Errors);
        }

        /// <summary>
        /// A click on the node: pressed and released without a move.
        /// </summary>
        private static void Inspect(BaseNode node)
        {
            // The mouse is placed on the node first, so the press and release land at one point
            // with no move between them.
            GameBoot.MouseAt(node.Center);
            GameBoot.Open(WindowType.Inspector, () =>
            {
                node.OnPointerDown(Player.Left);
                node.OnPointerUp(Player.Left);
            });
        }

        /// <summary>
        /// Returns the Count text of the single inspector row for this stuff ID. Single throws if
        /// that row is missing or appears twice.
        /// </summary>
        private static string Count(UIInspector inspector, string stuff) => Player.Child(inspector.GetComponentsInChildren<UIStuffRow>()
            .Single(i => i.SType.ID == stuff), "Count").GetComponent<TextMeshProUGUI>().text;

        /// <summary>
        /// Widget types as strings, which the tests compare as whole ordered lists.
        /// </summary>
        private static string[] Widgets(UIInspector inspector) =>
            inspector.GetComponentsInChildren<UIBaseInspectorWidget>().Select(i => i.WidgetType.ToString()).ToArray();

        /// <summary>
        /// A link runs from its out pin to its in pin.
        /// </summary>
        private static void AssertEnds(BaseLink link)
        {
            // Compares the first spline point with the out pin and the last point with the in pin,
            // using exact position equality.
            var points = link.GetComponent<SplineComputer>().GetPoints();
            Assert.Equal(link.OutPin.transform.position, points[0].position);
            Assert.Equal(link.InPin.transform.position, points[^1].position);
        }
    }
}
