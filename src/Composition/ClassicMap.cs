using System.IO;
using CALLENEX.TilemapDB;
using UnityEngine;

namespace CALLENEX.Composition
{
    using TilemapDB = CALLENEX.TilemapDB.TilemapDB;

    /// <summary>
    /// The classic map's layout: the tiles of each resource zone, written as the game's map file by
    /// TilemapDB.SaveClassic (the editor's job in the engine).
    /// </summary>
    public static class ClassicMap
    {
        private static readonly (string zone, BoundsInt area)[] Areas =
        {
            ("resourcezone.forest", new BoundsInt(30, 110, 0, 14, 11, 1)),
            ("resourcezone.forest", new BoundsInt(56, 150, 0, 12, 10, 1)),
            ("resourcezone.water", new BoundsInt(80, 100, 0, 4, 100, 1)),
            ("resourcezone.forest", new BoundsInt(1700, 60, 0, 20, 10, 1)),
        };

        /// <summary>
        /// Writes StreamingAssets/Maps/classic.map of the build output and copies it to copyTo.
        /// </summary>
        public static void Write(string copyTo)
        {
            var tilemapDB = Resources.Load<TilemapDB>("Data/TilemapDB");
            var zones = tilemapDB._dataStorage.ResourceZones;
            var size = tilemapDB.UnionBounds.size;
            var map = new TilemapDBMap { Tiles = new byte[zones.Count * size.x * size.y] };

            foreach (var (zone, area) in Areas)
            {
                var zoneIDx = zones.FindIndex(i => i.ID == zone);
                foreach (var position in area.allPositionsWithin)
                {
                    map.Tiles[tilemapDB.GetIDx(zoneIDx, position.x, position.y)] = (byte)TilemapDBTileType.MAIN;
                }
            }

            var path = Path.Combine(Application.streamingAssetsPath, "Maps/classic.map");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            tilemapDB.SaveClassic(map);
            File.Copy(path, copyTo, true);
        }
    }
}
