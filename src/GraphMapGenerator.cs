using System.Collections.Generic;
using System.Linq;
using Amulet.Extended.Generation;
using CALLENEX.Graph;
using CALLENEX.TilemapDB;
using UnityEngine;

/// <summary>
/// Builds the tiles of a random map from a seed. Runs on a worker thread, so it only reads configs
/// and writes the TilemapDB and the save schema.
/// </summary>
public class GraphMapGenerator : MonoBehaviour
{
    /// <summary>
    /// Island heights below this become the location's outline zone.
    /// </summary>
    private const float OUTLINE_HEIGHT = 0.25f;
    /// <summary>
    /// Free cells kept around each saved node and the logo.
    /// </summary>
    private const int FREE_SPACE = 1;
    private const int LOGO_FREE_RADIUS = 6;

    [SerializeField] private TilemapDB _tilemapDB;

    /// <summary>
    /// The same seed always gives the same tiles. Saved nodes keep their positions and the tiles
    /// under them are left free.
    /// </summary>
    public void Generate(int seed, List<BaseResourceZone> resourceZones, ref LevelSaveSchema saveSchema)
    {
        _tilemapDB.CleanMap();
        var random = new System.Random(seed);

        foreach (LocationData location in DataManager.DataStorage.Locations)
        {
            GenerateLocation(location, random, resourceZones);
        }

        foreach (NodeSaveSchema node in saveSchema.Nodes)
        {
            ConstructionData config = DataManager.GetConfig<ConstructionData>(node.ConfigID);
            if (config == null)
            {
                continue;
            }

            Vector2 pos = node.Position.ToVector2();
            ClearTiles(resourceZones, Mathf.FloorToInt(pos.x), Mathf.FloorToInt(pos.y - config.NodeSize.y),
                Mathf.CeilToInt(pos.x + config.NodeSize.x), Mathf.CeilToInt(pos.y), FREE_SPACE);
        }

        LocationData master = DataManager.DataStorage.MasterLocation;
        saveSchema.Missions.LogoPosition ??= new Vector2SaveSchema(master.StartCameraPosition);
        Vector2 logo = saveSchema.Missions.LogoPosition.ToVector2();
        ClearTiles(resourceZones, (int)logo.x, (int)logo.y, (int)logo.x, (int)logo.y, LOGO_FREE_RADIUS);
    }

    /// <summary>
    /// The location is split along x into its room blocks, each an island of its own. Cells under
    /// the island's edge take the outline zone; the generated zones then take the highest free
    /// cells in list order, or the lowest (next to the outline) for coastline zones, MinTiles
    /// each, shared out between the blocks.
    /// </summary>
    private void GenerateLocation(LocationData location, System.Random random, List<BaseResourceZone> resourceZones)
    {
        BoundsInt bounds = location.Bounds;
        int blocks = Mathf.Max(1, location.RGRoomsBlocksCount);
        int blockSizeX = bounds.size.x / blocks;
        if (blockSizeX <= 0 || bounds.size.y <= 0)
        {
            return;
        }

        int outlineIDx = GetZoneIDx(resourceZones, location.RGOutlineResourceZone);

        for (int block = 0; block < blocks; block++)
        {
            int blockSeed = random.Next(1, int.MaxValue);
            var settings = new IslandGeneratorSettings
            {
                GridSizeX = blockSizeX,
                GridSizeY = bounds.size.y,
                IslandSizeX = blockSizeX,
                IslandSizeY = bounds.size.y,
                Seed = blockSeed,
                NoiseGenerator = new GraphMapNoiseGenerator(blockSeed),
            };
            var heights = new float[blockSizeX * bounds.size.y];
            new IslandGenerator(settings).GenerateRaw(ref heights);

            int minX = bounds.xMin + block * blockSizeX;
            var freeCells = new List<int>();
            for (int i = 0; i < heights.Length; i++)
            {
                if (heights[i] < OUTLINE_HEIGHT && outlineIDx >= 0)
                {
                    _tilemapDB.SetTile(outlineIDx, minX + i % blockSizeX, bounds.yMin + i / blockSizeX, true);
                }
                else
                {
                    freeCells.Add(i);
                }
            }

            // Highest first; coastline zones read the list from its low end.
            freeCells.Sort((a, b) => heights[b].CompareTo(heights[a]));
            if (location.RGIsCoastlineResourceZones)
            {
                freeCells.Reverse();
            }

            int taken = 0;
            foreach (LocationData.RGGeneratedResourceZoneParam param in location.RGGeneratedResourceZones)
            {
                int zoneIDx = GetZoneIDx(resourceZones, param.ResourceZone);
                if (zoneIDx < 0)
                {
                    continue;
                }

                int count = Mathf.Min((param.MinTiles + blocks - 1) / blocks, freeCells.Count - taken);
                foreach (int cell in freeCells.Skip(taken).Take(count))
                {
                    _tilemapDB.SetTile(zoneIDx, minX + cell % blockSizeX, bounds.yMin + cell / blockSizeX, true);
                }

                taken += count;
            }
        }
    }

    private static int GetZoneIDx(List<BaseResourceZone> resourceZones, ResourceZoneDataSO config)
    {
        BaseResourceZone zone = resourceZones.FirstOrDefault(i => i.Config == config);
        return zone != null ? zone.SiblingIndex : -1;
    }

    private void ClearTiles(List<BaseResourceZone> resourceZones, int minX, int minY, int maxX, int maxY, int extension)
    {
        for (int y = minY - extension; y <= maxY + extension; y++)
        {
            for (int x = minX - extension; x <= maxX + extension; x++)
            {
                foreach (BaseResourceZone zone in resourceZones)
                {
                    _tilemapDB.SetTile(zone.SiblingIndex, x, y, false, TilemapDBTileType.ALL);
                }
            }
        }
    }
}
