/*
 * Plays a small forest level end to end: a save of five nodes is loaded, and the engine steps
 * until one forester grows a forest tile and the other takes one. The detail tilemap is then
 * checked around both changes. Next, a link and a moved node must clear the forest under them, and
 * a save and reload must keep all of these tile changes.
 */
using System.Collections.Generic;
using System.Linq;
using CALLENEX.TilemapDB;
using Game.Tests.Boot;
using UnityEngine;
using UnityEngine.Tilemaps;
using Xunit;
using static Game.Tests.Links.LinkPlay;
using TilemapDB = CALLENEX.TilemapDB.TilemapDB;

namespace Game.Tests.Links
{
    public class ZoneTests
    {
        [Fact]
        public void Zones_are_mined_renovated_and_cut_under_nodes_and_links_and_kept_in_the_save()
        {
            var save = LinkSave.New();
            save.Researches.CompleteResearches.Add("research.forester");
            // The forest lies from x 30 to 44 and y 110 to 121, and from x 56 to 68 and y 150 to 160.
            save.Node("L", "lumberjack", 34, 124);
            save.Node("Far", "lumberjack", 100, 140);
            save.Node("F", "forester", 46, 116).IsEnableRenovation = true;
            var mining = save.Node("G", "forester", 60, 163);
            mining.IsEnableMining = true;
            mining.CutProductionsLess = 1;
            save.Node("W", "storage", 36, 108);
            LinkSave.Load(save);
            var renovated = Forest(Node("F"));
            var mined = Forest(Node("G"));
            // Far sits at 100, 140, outside both forest stretches, so it has nothing to mine from
            // the start.
            Assert.Equal(ProductionStatusMessageType.NoResourcesToMining, Node("Far").Construction.ProductionStatusMessage.Value);

            // The forester grows a tile in ten seconds; the other takes the last wood of one.
            Assert.True(EngineLoop.StepUntil(() => Forest(Node("F")).Count > renovated.Count, 60 * 12));
            // Single fails unless exactly one tile has appeared in F's area and exactly one has
            // gone from G's.
            var grown = Forest(Node("F")).Except(renovated).Single();
            var taken = mined.Except(Forest(Node("G"))).Single();
            Assert.True(Node("G").Construction.OutcomeStorage.Single().Value > 0);
            Assert.True(Node("L").Construction.OutcomeStorage.Single().Value > 0);
            // The detail layer is redrawn all around a grown or taken tile.
            var details = Object.FindObjectOfType<ResourceZoneManager>().ResourceZones.First(i => i.Config.ID == "resourcezone.forest")
                .GetComponentsInChildren<Tilemap>().First(i => i.name == "Details");
            // Each tile is checked with its 3 by 3 block of nine cells, so both the changed tile
            // and its neighbours must match.
            foreach (var cell in new[] { grown, taken }.SelectMany(Around))
            {
                // A Details tile must exist exactly where the database holds a level-one tile, and
                // be absent where it holds none.
                Assert.Equal(Db.HasTile(0, cell.x, cell.y, TilemapDBTileType.LEVEL_ONE), details.HasTile(cell));
            }

            Drag(Node("L").Pin(PinType.Out), Node("W").Pin(PinType.In));
            var underLink = Node("W").Pin(PinType.In).Links.Single().OverlappedTiles["resourcezone.forest"].ToList();
            DragNode(Node("Far"), new Vector3(-70f, -22f));
            EngineLoop.Step();
            // Covers x 30 to 33 and y 115 to 117, four cells by three.
            var underNode = new BoundsInt(30, 115, 0, 4, 3, 1);
            Assert.NotEmpty(underLink);
            Assert.Empty(Db.GetTiles(underNode, 0));
            Assert.DoesNotContain(underLink, HasForest);

            LinkSave.SaveAndReload();
            Assert.True(HasForest(grown));
            Assert.False(HasForest(taken));
            Assert.DoesNotContain(underLink, HasForest);
            Assert.Empty(Db.GetTiles(underNode, 0));
            Assert.Equal("", GameBoot.Errors);
        }

        private static TilemapDB Db => Resources.Load<TilemapDB>("Data/TilemapDB");

        private static bool HasForest(Vector3Int tile) => Db.HasTile(0, tile.x, tile.y);

        /// <summary>
        /// Yields the tile and its eight neighbours; for (5, 5) that is x and y each from 4 to 6.
        /// </summary>
        private static IEnumerable<Vector3Int> Around(Vector3Int tile) =>
            Enumerable.Range(-1, 3).SelectMany(x => Enumerable.Range(-1, 3).Select(y => tile + new Vector3Int(x, y, 0)));

        /// <summary>
        /// The forest tiles around a node, as far as its influence reaches.
        /// </summary>
        private static List<Vector3Int> Forest(BaseNode node)
        {
            // Reaches one tile past the rounded-up radius: a radius of 5.5 gives reach 7, and from
            // center (46, 116) the box spans x 39 to 52 and y 109 to 122, since a BoundsInt size
            // of 14 stops one short of center plus reach.
            var reach = Mathf.CeilToInt(node.Construction.Config.InfluenceRadius) + 1;
            var center = Vector3Int.FloorToInt(node.Center);
            return Db.GetTiles(new BoundsInt(center.x - reach, center.y - reach, 0, reach * 2, reach * 2, 1), 0);
        }
    }
}
