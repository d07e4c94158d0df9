using System.Linq;
using CALLENEX.UI;
using Dreamteck.Splines;
using Game.Tests.Boot;
using UnityEngine;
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

            Player.Drag(storage, new Vector2(22f, 138.5f), new Vector2(40f, 134f), new Vector2(50f, 131f));
            EngineLoop.Step();
            Assert.Equal(new Vector3(48f, 132.5f), storage.transform.position);
            AssertEnds(link);

            // Dropped onto the sawmill, it slides back to where the drag began, changes locked meanwhile.
            Player.Drag(storage, new Vector2(50f, 131f), new Vector2(31f, 131f));
            Assert.True(storage.IsOverlap);
            Assert.True(GraphManager.IsGlobalChangesLock);
            EngineLoop.Step(30);
            Assert.Equal(new Vector3(48f, 132.5f), storage.transform.position);
            Assert.False(storage.IsOverlap);
            Assert.False(GraphManager.IsGlobalChangesLock);
            AssertEnds(link);
            Assert.Equal("", GameBoot.Errors);
        }

        /// <summary>
        /// A link runs from its out pin to its in pin.
        /// </summary>
        private static void AssertEnds(BaseLink link)
        {
            var points = link.GetComponent<SplineComputer>().GetPoints();
            Assert.Equal(link.OutPin.transform.position, points[0].position);
            Assert.Equal(link.InPin.transform.position, points[^1].position);
        }
    }
}
