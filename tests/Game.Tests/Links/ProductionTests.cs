/*
 * Loads saves built with LinkSave, runs the engine loop and checks how constructions make goods,
 * move them along links and fill the current location's stock. The tests read state through
 * LinkPlay: nodes by ID, stock by stuff name, and which status icon stands shown over a node.
 * Waits are bounded in frames written as 60 times a count of seconds. Each test ends by asserting
 * that GameBoot logged no errors.
 */
using System.Linq;
using CALLENEX.UI;
using Game.Tests.Boot;
using UnityEngine;
using Xunit;
using static Game.Tests.Links.LinkPlay;

namespace Game.Tests.Links
{
    public class ProductionTests
    {
        [Fact]
        public void Produces_by_recipe_and_carries_the_goods_along_links_to_the_next_node_and_the_storage()
        {
            var save = LinkSave.New();
            // The research starts 0.99 done, so it completes early and its speed-up applies to the
            // recipe timed below.
            save.Researches.ActiveResearch = new ResearchesSchema.ActiveResearchSchema("research.sawmillspeed", 0.99f);
            // The lumberjack holds one wood to send and the sawmill one already in, so the sawmill
            // reports NoResources until a second arrives.
            save.Node("L", "lumberjack", 34, 124).OutcomeStorage = new() { ["stuff.wood"] = 1 };
            save.Node("M", "sawmill", 42, 124).IncomeStorage = new() { ["stuff.wood"] = 1 };
            save.Node("S", "storage", 50, 124);
            save.Link("L", "M", "wood");
            save.Link("M", "S", "oakplank");
            LinkSave.Load(save);
            BaseNode sawmill = Node("M"), storage = Node("S");
            EngineLoop.Step(30);
            Assert.Equal(ProductionStatusType.NoResources, sawmill.Construction.ProductionStatus);
            Assert.True(IsStatusShown(sawmill, "NoResources"));

            // The second wood comes along the link; the recipe takes both and runs 6 s less the research's quarter.
            Assert.True(EngineLoop.StepUntil(() => sawmill.Construction.ProductionStatus == ProductionStatusType.Normal, 60 * 10));
            var started = Time.time;
            Assert.Equal(0, sawmill.Construction.IncomeStorage.Single().Value);
            var planks = sawmill.Pin(PinType.Out).Links.Single();
            Assert.True(EngineLoop.StepUntil(() => planks.IsTransferActive, 60 * 10));
            // Six seconds less a quarter is 4.5 s, hence the window of 4.4 to 4.6 s between the
            // recipe starting and the plank leaving.
            Assert.InRange(Time.time - started, 4.4f, 4.6f);
            Assert.False(IsStatusShown(sawmill, "NoResources"));

            // Two seconds on, the plank is on the link: between the two pins in x and at the
            // storage pin's height in y.
            EngineLoop.Step(120);
            var at = planks.Follower.Position;
            Assert.InRange(at.x, sawmill.Pin(PinType.Out).transform.position.x + 1f, storage.Pin(PinType.In).transform.position.x - 1f);
            Assert.Equal(storage.Pin(PinType.In).transform.position.y, at.y, 2);
            // The save starts with 20 planks, so 21 means this plank reached the store.
            Assert.True(EngineLoop.StepUntil(() => Stock("oakplank") == 21, 60 * 10));

            // Paused from the inspector, it stops and shows it.
            ClickNode(sawmill);
            var pause = GameBoot.Window<UIInspector>(WindowType.Inspector).GetComponentsInChildren<UITogglesInspectorWidgetElement>().Single();
            ClickTab(pause, "term.on");
            EngineLoop.Step(30);
            Assert.Equal(ProductionStatusType.Paused, sawmill.Construction.ProductionStatus);
            Assert.True(IsStatusShown(sawmill, "Paused"));
            Assert.Equal("", GameBoot.Errors);
        }

        [Fact]
        public void The_storage_limit_raised_by_research_takes_in_no_more_than_it_has_room_for()
        {
            var save = LinkSave.New();
            // With this research complete the store holds at most 100 planks, and it starts one
            // short at 99.
            save.Researches.CompleteResearches.Add("research.storage");
            save.GlobalStuffStorage[LinkSave.MASTER]["stuff.oakplank"] = 99;
            foreach (var (id, y) in new[] { ("M1", 140), ("M2", 132) })
            {
                var sawmill = save.Node(id, "sawmill", 40, y);
                // Each sawmill starts with two wood, the amount one recipe takes, and one finished
                // plank waiting to leave.
                sawmill.IncomeStorage = new() { ["stuff.wood"] = 2 };
                sawmill.OutcomeStorage = new() { ["stuff.oakplank"] = 1 };
                save.Link(id, "S", "oakplank");
            }

            save.Node("S", "storage", 50, 140);
            LinkSave.Load(save);
            // A store for each stuff, the wildcard Any aside.
            Assert.Equal(DataManager.DataStorage.Stuffs.Where(i => i != DataManager.StuffTypes.Any),
                DataManager.GraphData.GlobalStuffStorage[LinkSave.MASTER].Select(i => i.Key));
            var sawmills = new[] { Node("M1").Construction, Node("M2").Construction };
            // Counts the planks in the store plus those still held by the sawmills, so a plank
            // refused by the store is still counted.
            int Planks() => Stock("oakplank") + sawmills.Sum(i => i.OutcomeStorage.Single().Value);

            // Both finish a plank at once, with room for one more in the storage.
            Assert.True(EngineLoop.StepUntil(() => sawmills.All(i => i.ProductionStatus == ProductionStatusType.NoResources), 60 * 10));
            // With room for one plank, only one of the two links carries at a time.
            Assert.Single(sawmills, i => i.BaseNode.Pin(PinType.Out).Links.Single().IsTransferActive);
            Assert.True(EngineLoop.StepUntil(() => Stock("oakplank") == 100, 60 * 10));
            EngineLoop.Step(60 * 5);
            // 99 in store, 1 held by each sawmill and 1 made by each recipe come to 103. The store
            // stops at 100 and the other 3 stay in the sawmills.
            Assert.Equal(103, Planks());
            Assert.Equal(100, Stock("oakplank"));
            Assert.Equal("", GameBoot.Errors);
        }

        [Fact]
        public void A_store_past_its_limit_keeps_its_stock_when_a_demolished_construction_gives_back_its_cost()
        {
            // A save from a build whose reservations let the store run past its limit of 75.
            var save = LinkSave.New();
            save.GlobalStuffStorage[LinkSave.MASTER]["stuff.oakplank"] = 80;
            save.Node("L", "lumberjack", 34, 124);
            LinkSave.Load(save);
            ClickNode(Node("L"));
            GameBoot.Click(GameBoot.UI.GetWindowByType(WindowType.Inspector), "Demolish");
            // The stock is still 80 after the refund: it is neither lowered to the limit nor
            // raised.
            Assert.Equal(80, Stock("oakplank"));
            Assert.Equal("", GameBoot.Errors);
        }

        [Fact]
        public void Maintenance_from_the_storage_in_radius_keeps_constructions_running()
        {
            var save = LinkSave.New();
            // With no stone in the store, no maintenance can be paid until the pillar's stone is
            // linked in.
            save.GlobalStuffStorage[LinkSave.MASTER]["stuff.stone"] = 0;
            save.Node("S", "storage", 30, 140);
            var near = save.Node("M", "sawmill", 22, 140);
            near.IncomeStorage = new() { ["stuff.wood"] = 4 };
            // Half a second of maintenance left lets this sawmill start a recipe and run out
            // during it.
            near.MaintenanceTimeLeft = 0.5f;
            var far = save.Node("F", "sawmill", 50, 140);
            far.IncomeStorage = new() { ["stuff.wood"] = 2 };
            // F stands 20 units east of the storage, which is reported as out of its radius.
            far.MaintenanceTimeLeft = -1f;
            var idle = save.Node("W", "sawmill", 32, 133);
            idle.IncomeStorage = new() { ["stuff.wood"] = 4 };
            idle.MaintenanceTimeLeft = -1f;
            save.Node("P", "pillar", 26, 134).OutcomeStorage = new() { ["stuff.stone"] = 2 };
            LinkSave.Load(save);
            BaseNode sawmill = Node("M"), outOfReach = Node("F"), waiting = Node("W");
            Assert.Equal(ProductionStatusType.NoMaintenance, waiting.Construction.ProductionStatus);
            Assert.Equal(ProductionStatusMessageType.OutOfStorageRadius, outOfReach.Construction.ProductionStatusMessage.Value);

            // Out of stone, the sawmill stops mid-recipe and shows it.
            Assert.True(EngineLoop.StepUntil(() => sawmill.Construction.ProductionStatus == ProductionStatusType.NoMaintenance, 60 * 5));
            EngineLoop.Step(30);
            Assert.Equal(ProductionStatusMessageType.NoMaintenance, sawmill.Construction.ProductionStatusMessage.Value);
            Assert.True(IsStatusShown(sawmill, "NoMaintenance"));

            // Stone brought into the storage is taken as maintenance: the sawmill runs again.
            Drag(Node("P").Pin(PinType.Out), Node("S").Pin(PinType.In));
            // The sawmill that waited with no recipe running starts one recipe, taking its wood once.
            Assert.True(EngineLoop.StepUntil(() => waiting.Construction.ProductionStatus == ProductionStatusType.Normal, 60 * 15));
            // Four wood less one recipe's two leaves two, so the recipe took its wood once.
            Assert.Equal(2, waiting.Construction.IncomeStorage.Single().Value);
            Assert.True(EngineLoop.StepUntil(() => sawmill.Construction.ProductionStatus == ProductionStatusType.Normal, 60 * 15));
            // More than 170 s left shows that maintenance was paid again, not merely resumed from
            // the half second.
            Assert.True(sawmill.Construction.MaintenanceTimeLeft.Value > 170f);
            EngineLoop.Step(30);
            Assert.False(IsStatusShown(sawmill, "NoMaintenance"));
            // F, outside the radius, gets none of the stone and stays stopped.
            Assert.Equal(ProductionStatusType.NoMaintenance, outOfReach.Construction.ProductionStatus);
            Assert.Equal("", GameBoot.Errors);
        }
    }
}
