using System.Linq;
using CALLENEX.Data;
using CALLENEX.Graph;
using CALLENEX.UI;
using Game.Tests.Boot;
using UnityEngine;
using Xunit;
using static Game.Tests.Links.LinkPlay;

namespace Game.Tests.Links
{
    public class LinkTests
    {
        [Fact]
        public void Connects_reroutes_and_disconnects_links_with_the_pointer()
        {
            GameBoot.Start();
            GameBoot.ToMainMenu();
            GameBoot.NewGame();
            BaseNode storage = Node("Storage"), sawmill = Node("Sawmill"), lumberjack = Node("Lumberjack");
            var planks = sawmill.Pin(PinType.Out).Links.Single();

            // The level's link follows the storage, dragged beside the sawmill, at its own end.
            DragNode(storage, new Vector3(18f, -2f));
            Assert.Equal(sawmill.Pin(PinType.Out).transform.position, planks.End(PinType.Out));
            Assert.Equal(storage.Pin(PinType.In).transform.position, planks.End(PinType.In));

            // Dropped off any pin, the link is gone.
            DragEnd(planks, storage.Pin(PinType.In), null, storage.transform.position + new Vector3(0f, 6f));
            EngineLoop.Step();
            Assert.True(planks == null);
            Assert.Empty(sawmill.Pin(PinType.Out).Links);
            Assert.Empty(storage.Pin(PinType.In).Links);

            Drag(sawmill.Pin(PinType.Out), storage.Pin(PinType.In));
            var link = storage.Pin(PinType.In).Links.Single();
            Assert.Same(link, sawmill.Pin(PinType.Out).Links.Single());
            Assert.Equal(LinkBehaviourType.Common, link.BehaviourType);
            Assert.Equal("stuff.oakplank", link.LinkStuffType.ID);

            // The wood link, taken at the sawmill's end, now runs to the storage.
            var wood = lumberjack.Pin(PinType.Out).Links.Single();
            DragEnd(wood, sawmill.Pin(PinType.In), storage.Pin(PinType.In));
            EngineLoop.Step();
            Assert.Empty(sawmill.Pin(PinType.In).Links);
            Assert.Same(storage.Pin(PinType.In), wood.InPin);
            Assert.Same(lumberjack.Pin(PinType.Out), wood.OutPin);
            Assert.Equal(storage.Pin(PinType.In).transform.position, wood.End(PinType.In));
            // The wood it was carrying went back, and goes out again on the new way.
            Assert.True(wood.IsTransferActive);
            Assert.Equal("", GameBoot.Errors);
        }

        [Fact]
        public void Refuses_mismatched_storage_to_storage_repeated_and_overlapping_connections()
        {
            var save = LinkSave.New();
            save.Node("A", "sawmill", 20, 140);
            save.Node("S", "storage", 30, 140);
            save.Node("B", "sawmill", 30, 148);
            save.Node("T", "storage", 40, 140);
            save.Link("A", "S", "oakplank");
            LinkSave.Load(save);
            var links = DataManager.GraphData.GraphLocationLinks[DataManager.GraphData.CurrentLocation];

            // Planks into a wood pin, storage to storage, the same pins again, and a link through the
            // storage between A and T: all refused.
            Drag(Node("A").Pin(PinType.Out), Node("B").Pin(PinType.In));
            Drag(Node("S").Pin(PinType.Out), Node("T").Pin(PinType.In));
            Drag(Node("A").Pin(PinType.Out), Node("S").Pin(PinType.In));
            Drag(Node("A").Pin(PinType.Out), Node("T").Pin(PinType.In));
            EngineLoop.Step();
            Assert.Single(links);

            Drag(Node("B").Pin(PinType.Out), Node("T").Pin(PinType.In));
            EngineLoop.Step();
            Assert.Equal(2, links.Count);
            Assert.Equal("", GameBoot.Errors);
        }

        [Fact]
        public void A_link_across_a_node_is_free_again_once_the_node_moves_away()
        {
            var save = LinkSave.New();
            save.Node("A", "sawmill", 20, 140);
            save.Node("C", "pillar", 29, 139);
            save.Node("S", "storage", 40, 140);
            save.Link("A", "S", "oakplank");
            save.Links.Last().IsOverlap = true;
            LinkSave.Load(save);
            var link = Node("A").Pin(PinType.Out).Links.Single();
            Assert.True(link.IsOverlap);

            DragNode(Node("C"), new Vector3(0f, 8f));
            Assert.False(link.IsOverlap);
            Assert.Equal("", GameBoot.Errors);
        }

        [Fact]
        public void Train_links_are_chosen_on_their_tab_and_paid_once()
        {
            var save = LinkSave.New();
            save.Node("A", "sawmill", 20, 140);
            save.Node("B", "sawmill", 20, 124);
            save.Node("S", "storage", 30, 132);
            save.Node("T", "storage", 30, 148);
            // An unpaid train link in the mountains waits on the mountains' stock, not on this one.
            save.Node("MA", "sawmill", 1800, 110);
            save.Node("MS", "storage", 1820, 100);
            save.Link("MA", "MS", "oakplank");
            save.Links.Last().BehaviourType = LinkBehaviourType.Train;
            LinkSave.Load(save);
            Assert.Equal(2, Stock("train"));
            // Train stock reaching the mountains pays that link from the mountains' store.
            var mountains = DataManager.GraphData.GlobalStuffStorage[Node("MA").Construction.Location.ID];
            DataManager.GraphData.IncStuff(Node("MA").Construction.Location, DataManager.GetConfig<StuffType>("stuff.train"));
            Assert.Equal(0, mountains[DataManager.GetConfig<StuffType>("stuff.train")]);
            Assert.Equal(2, Stock("train"));

            ClickTab(GameBoot.UI.GetPanelByType(PanelType.QuickBuildPanel), "term.link.train");
            Drag(Node("A").Pin(PinType.Out), Node("S").Pin(PinType.In));
            var train = Node("A").Pin(PinType.Out).Links.Single();
            Assert.Equal(LinkBehaviourType.Train, train.BehaviourType);
            Assert.Equal(1, Stock("train"));

            DragEnd(train, Node("S").Pin(PinType.In), Node("T").Pin(PinType.In));
            Assert.Same(Node("T").Pin(PinType.In), train.InPin);
            Assert.Equal(1, Stock("train"));

            Drag(Node("B").Pin(PinType.Out), Node("S").Pin(PinType.In));
            Assert.Equal(0, Stock("train"));
            // Short of the cost, a third is refused.
            Drag(Node("A").Pin(PinType.Out), Node("S").Pin(PinType.In));
            EngineLoop.Step();
            Assert.Single(Node("A").Pin(PinType.Out).Links);

            // A train link taken away gives its cost back.
            DragEnd(Node("B").Pin(PinType.Out).Links.Single(), Node("S").Pin(PinType.In), null, new Vector3(26f, 140f));
            EngineLoop.Step();
            Assert.Equal(1, Stock("train"));

            ClickTab(GameBoot.UI.GetPanelByType(PanelType.QuickBuildPanel), "term.link.common");
            Drag(Node("A").Pin(PinType.Out), Node("S").Pin(PinType.In));
            Assert.Equal(LinkBehaviourType.Common, Node("S").Pin(PinType.In).Links.Single().BehaviourType);
            Assert.Equal(1, Stock("train"));
            Assert.Equal("", GameBoot.Errors);
        }

        [Fact]
        public void Links_cross_the_water_once_it_is_researched_and_pay_for_it_once()
        {
            var save = LinkSave.New();
            save.Researches.ActiveResearch = new ResearchesSchema.ActiveResearchSchema("research.waterlinks", 0.9f);
            // The water runs from x 80 to 84; W and A are west of it, E is east of it.
            save.Node("A", "sawmill", 64, 140);
            save.Node("W", "storage", 72, 144);
            save.Node("B", "sawmill", 64, 128);
            save.Node("E", "storage", 90, 124);
            save.Node("C", "sawmill", 64, 116);
            save.Link("A", "W", "oakplank");
            save.Link("C", "E", "oakplank");
            save.Links.Last().BehaviourType = LinkBehaviourType.Train;
            save.Links.Last().IsPaidOff = true;
            LinkSave.Load(save);

            Drag(Node("B").Pin(PinType.Out), Node("E").Pin(PinType.In));
            EngineLoop.Step();
            Assert.Empty(Node("B").Pin(PinType.Out).Links);

            var research = DataManager.GetConfig<CALLENEX.Research.ResearchConfigSO>("research.waterlinks");
            Assert.True(EngineLoop.StepUntil(() => research.IsComplete, 60 * 5));
            // The link made before the research now crosses the water with the storage moved over it.
            var link = Node("A").Pin(PinType.Out).Links.Single();
            Assert.Equal(LinkBehaviourType.Water, link.BehaviourType);
            DragNode(Node("W"), new Vector3(18f, 0f));
            Assert.False(link.IsOverlap);
            Assert.Equal(18, Stock("oakplank"));
            DragNode(Node("W"), new Vector3(0f, 2f));
            Assert.Equal(18, Stock("oakplank"));

            Drag(Node("B").Pin(PinType.Out), Node("E").Pin(PinType.In));
            Assert.Equal(LinkBehaviourType.Water, Node("B").Pin(PinType.Out).Links.Single().BehaviourType);
            Assert.Equal(16, Stock("oakplank"));

            // The train link stays one: moved with its node, it still leaves the pin level before it turns.
            DragNode(Node("C"), new Vector3(0f, -2f));
            var train = Node("C").Pin(PinType.Out).Links.Single().GetComponent<Dreamteck.Splines.SplineComputer>();
            Assert.Equal(train.GetPoint(0).position.y, train.GetPoint(1).position.y, 3);
            Assert.Equal("", GameBoot.Errors);
        }
    }
}
