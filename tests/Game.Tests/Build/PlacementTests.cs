/*
 * Drives the quick-build panel as a player would, through GameBoot, Player and the simulated mouse
 * and keyboard, and checks where a construction may be placed, what it costs and how long it takes
 * to build. Both tests start a new game, step the engine loop frame by frame and end by asserting
 * that GameBoot logged no errors.
 */
using System.Linq;
using CALLENEX.Input;
using CALLENEX.UI;
using Game.Tests.Boot;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

namespace Game.Tests.Build
{
    public class PlacementTests
    {
        [Fact]
        public void Quick_build_places_a_storage_snapped_under_the_mouse_where_nothing_overlaps_for_its_cost_and_builds_it_in_its_time()
        {
            Player.NewGame();
            var panel = GameBoot.UI.GetPanelByType(PanelType.QuickBuildPanel);
            var click = Mouse.current.leftButton;
            Assert.False(Player.Child(panel, "construction.pillar").activeSelf);

            // Over the level's storage the cursor node overlaps it, and a click places nothing.
            GameBoot.MouseAt(new Vector2(21f, 139f));
            GameBoot.Click(panel, "construction.storage");
            // Choosing a construction adds a cursor node at the end of the graph's node list, and
            // this same node is followed through every step below.
            var node = DataManager.GraphData.GraphNodes.Last();
            Assert.InRange(Vector2.Distance(node.transform.position, InputManager.MouseWorldPosition), 0f, 3f);
            EngineLoop.Step();
            Player.Press(click);
            Assert.True(node.IsOverlap);
            Assert.Equal(NodeGeneratorStateType.Cursor, node.NodeState.State);

            // Nor on water.
            GameBoot.MouseAt(new Vector2(82f, 150f));
            EngineLoop.Step();
            Player.Press(click);
            Assert.True(node.IsOverlap);
            // The stock is still the level's 20 planks, so the refused clicks took nothing.
            Assert.Equal(20, Player.Stock("stuff.oakplank"));

            // On free ground its centre snaps to the half-unit grid under the mouse; shift keeps a new one in hand.
            GameBoot.MouseAt(new Vector2(50.3f, 145.2f));
            EngineLoop.Step();
            Keyboard.current.leftShiftKey.Press();
            Player.Press(click);
            Keyboard.current.leftShiftKey.Release();
            Assert.Equal(new Vector3(48.5f, 146.5f), node.transform.position);
            Assert.Equal(NodeGeneratorStateType.UnderConstruction, node.NodeState.State);
            // The placed storage cost 5 planks: 20 before and 15 after.
            Assert.Equal(15, Player.Stock("stuff.oakplank"));
            var next = DataManager.GraphData.GraphNodes.Last();
            Assert.Equal(NodeGeneratorStateType.Cursor, next.NodeState.State);
            Player.Press(Keyboard.current.escapeKey);
            EngineLoop.Step();
            // A destroyed Unity object compares as false, so escape removed the held cursor node,
            // and the unchanged stock shows that holding it cost nothing.
            Assert.False(next);
            Assert.Equal(15, Player.Stock("stuff.oakplank"));

            // It builds over its five seconds, then works with its pins.
            EngineLoop.Step(150);
            Assert.Equal("50%", Player.Child(node, "Progress").GetComponent<TextMeshPro>().text);
            EngineLoop.Step(140);
            Assert.Equal(NodeGeneratorStateType.UnderConstruction, node.NodeState.State);
            EngineLoop.Step(20);
            Assert.True(node.IsWorkState);
            Assert.Equal(2, node.PinsList.Count);
            Assert.Equal("", GameBoot.Errors);
        }

        [Fact]
        public void A_construction_whose_whole_cost_is_not_in_stock_takes_nothing_and_is_not_placed()
        {
            Player.NewGame();
            var sawmill = Player.Config<ConstructionData>("construction.sawmill");
            // Taking 20 stone out of the current location's stock leaves the sawmill's whole cost
            // unmet.
            DataManager.GraphData.DescStuff(DataManager.GraphData.CurrentLocation, Player.Config<StuffType>("stuff.stone"), 20);

            // Place returns null here. Wood still at 10 shows that no part of the cost was taken,
            // and the single sawmill is the level's own.
            Assert.Null(GameBoot.Place(sawmill, new Vector2(50f, 145f)));
            Assert.Equal(10, Player.Stock("stuff.wood"));
            Assert.Single(DataManager.GraphData.GetNodesByConstructionType(sawmill));
            Assert.Equal("", GameBoot.Errors);
        }
    }
}
