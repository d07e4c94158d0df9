/*
 * Holds one resource zone's cells in a shared TilemapDB, keyed by SiblingIndex, and draws them
 * onto up to three tilemaps. The main layer holds the zone's cells. The optional level-one and
 * level-two layers are recomputed from the layer below: a cell stays only if its whole 3x3
 * neighbourhood is filled in the parent layer and a Perlin noise sample is at or below a cut
 * limit. Edits update the database first, then re-render a padded area so the neighbouring detail
 * tiles refresh. Save and load go through a compressed blob from TilemapDB or an explicit list of
 * tiles.
 */
using System.Collections.Generic;
using System.Linq;
using CALLENEX.Graph;
using CALLENEX.TilemapDB;
using UnityEngine;
using UnityEngine.Tilemaps;

public class BaseResourceZone : BaseGraphEntity
{
    /// <summary>
    /// Layer index passed as the first argument to every TilemapDB call; it starts at -1.
    /// </summary>
    [HideInInspector] public int SiblingIndex = -1;
    [SerializeField] protected TilemapDB _tilemapDB;

    [Space]
    [SerializeField] protected ResourceZoneDataSO _config;
    [SerializeField] protected Tilemap _tilemap;
    [SerializeField] private Tilemap _levelOneTilemap;
    [SerializeField] private Tilemap _levelTwoTilemap;

    private Vector3Int _checkNeighborsPos;

    public ResourceZoneDataSO Config => _config;
    public Tilemap Tilemap => _tilemap;
    
    
    /// <summary>
    /// Overrides the base Awake with an empty body, so the base class's Awake logic does not run
    /// for zones.
    /// </summary>
    protected override void Awake()
    {
    }

    public virtual bool CanHaveOutsiders()
    {
        return false;
    }

    /// <summary>
    /// Unlike removal, adding is not gated on IsRenovated.
    /// </summary>
    public void AddSingleTile(Vector3Int pos)
    {
        _tilemapDB.SetTile(SiblingIndex, pos.x, pos.y, true, TilemapDBTileType.MAIN);
        RenderSingleTile(pos);
    }

    public virtual void RemoveSingleTile(Vector3Int pos)
    {
        if (!_config.IsRenovated)
        {
            return;
        }

        _tilemapDB.SetTile(SiblingIndex, pos.x, pos.y, false, TilemapDBTileType.MAIN);
        RenderSingleTile(pos);
    }

    /// <summary>
    /// Writes only the database. Nothing is rendered here.
    /// </summary>
    private void SetTiles(Vector3Int[] savedTiles)
    {
        foreach (Vector3Int tile in savedTiles)
        {
            _tilemapDB.SetTile(SiblingIndex, tile.x, tile.y, true, TilemapDBTileType.MAIN);
        }
    }

    public virtual void RemoveTiles(List<Vector3Int> poses)
    {
        if (!_config.IsRenovated || poses.Count == 0)
        {
            return;
        }

        foreach (Vector3Int pos in poses)
        {
            _tilemapDB.SetTile(SiblingIndex, pos.x, pos.y, false, TilemapDBTileType.MAIN);
        }

        // The padding level follows the same rule as RenderSingleTile. Level two wins when
        // present, so with both detail tilemaps the scale is 2.
        var scale = 0;
        if (_levelOneTilemap != null)
        {
            scale = 1;
        }
        
        if (_levelTwoTilemap != null)
        {
            scale = 2;
        }

        BoundsInt bounds = TilemapHelper.CreateBoundsFromPoints(poses, scale);
        RenderTiles(bounds);
    }

    /// <summary>
    /// Returns true as soon as any cell of the 3x3 block centred on (cX, cY) lacks a parent-layer
    /// tile. It returns false only when all nine cells are filled.
    /// </summary>
    private bool CheckNeighbors(int cX, int cY, TilemapDBTileType parentType)
    {
        for (var x = cX - 1; x <= cX + 1; x++)
        {
            for (var y = cY - 1; y <= cY + 1; y++)
            {
                if (!_tilemapDB.HasTile(SiblingIndex, x, y, parentType))
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// The padding covers every detail cell that depends on pos, since level two looks up to two
    /// cells away.
    /// </summary>
    private void RenderSingleTile(Vector3Int pos)
    {
        // One cell with no detail layers, 3x3 with level one and 5x5 with level two, centered on
        // pos.
        var bounds = new BoundsInt(pos, Vector3Int.one);

        if (_levelOneTilemap != null)
        {
            bounds.position = pos - new Vector3Int(1, 1, 0);
            bounds.size = Vector3Int.one * 3;
        }

        if (_levelTwoTilemap != null)
        {
            bounds.position = pos - new Vector3Int(2, 2, 0);
            bounds.size = Vector3Int.one * 5;
        }

        RenderTiles(bounds);
    }

    /// <summary>
    /// One buffer of size x*y is shared across layers. Each layer overwrites every slot before
    /// drawing, so no values leak between layers. Level one is recomputed before level two because
    /// level two reads level one as its parent.
    /// </summary>
    public void RenderTiles(BoundsInt bounds, TilemapDBTileType tileLayerType = TilemapDBTileType.ALL)
    {
        TileBase[] tileBases = new TileBase[bounds.size.x * bounds.size.y];

        if (tileLayerType.HasFlag(TilemapDBTileType.MAIN))
        {
            RenderTilesByLayer(_tilemap, Config.TileBase, bounds, TilemapDBTileType.MAIN, ref tileBases);
        }

        if (_levelOneTilemap != null && tileLayerType.HasFlag(TilemapDBTileType.LEVEL_ONE))
        {
            CalcNestedTilemap(bounds, TilemapDBTileType.LEVEL_ONE,
                TilemapDBTileType.MAIN, 1, 0.5f);
            RenderTilesByLayer(_levelOneTilemap, Config.NestedTileBase, bounds, TilemapDBTileType.LEVEL_ONE,
                ref tileBases);
        }

        if (_levelTwoTilemap != null && tileLayerType.HasFlag(TilemapDBTileType.LEVEL_TWO))
        {
            CalcNestedTilemap(bounds, TilemapDBTileType.LEVEL_TWO,
                TilemapDBTileType.LEVEL_ONE, 2, 0.44f);
            RenderTilesByLayer(_levelTwoTilemap, Config.NestedTileBase, bounds, TilemapDBTileType.LEVEL_TWO,
                ref tileBases);
        }
    }

    /// <summary>
    /// Recomputes the current layer over the (2s+1)x(2s+1) square around (x, y), where s is
    /// selectorScale. A cell is kept when its parent 3x3 is full and the noise at (cX/17, cY/17) is
    /// no greater than cutLimit. For example, cell (34, 17) samples noise at (2, 1). The
    /// coordinates are reset after each cell, so every offset is measured from (x, y).
    /// </summary>
    private void CalcNestedTilemap(
        int x,
        int y,
        TilemapDBTileType currentType,
        TilemapDBTileType parentType,
        int selectorScale,
        float cutLimit = 0.5f)
    {
        var cX = x;
        var cY = y;

        for (var j = -selectorScale; j <= selectorScale; j++)
        {
            for (var k = -selectorScale; k <= selectorScale; k++)
            {
                cX += j;
                cY += k;

                var hasTile = !CheckNeighbors(cX, cY, parentType);

                if (hasTile)
                {
                    hasTile = !(Mathf.PerlinNoise(cX / 17f, cY / 17f) > cutLimit);
                }

                _tilemapDB.SetTile(SiblingIndex, cX, cY, hasTile, currentType);

                cX = x;
                cY = y;
            }
        }
    }

    private void CalcNestedTilemap(BoundsInt bounds,
        TilemapDBTileType currentType,
        TilemapDBTileType parentType,
        int selectorScale,
        float cutLimit = 0.5f)
    {
        // Detail layers are left untouched for zones whose config is not renovated.
        if (!_config.IsRenovated)
        {
            return;
        }
        
        int minX = bounds.xMin;
        int maxX = bounds.xMax;
        int minY = bounds.yMin;
        int maxY = bounds.yMax;
        
        for (var i = minX; i < maxX; i++)
        {
            for (var j = minY; j < maxY; j++)
            {
                // Only main-layer cells trigger a recompute, but each one rewrites its whole
                // neighbourhood, so detail cells near the edge of the zone can be cleared.
                if (_tilemapDB.HasTile(SiblingIndex, i, j, TilemapDBTileType.MAIN))
                {
                    CalcNestedTilemap(i, j, currentType, parentType, selectorScale, cutLimit);
                }
            }
        }
    }

    private void RenderTilesByLayer(Tilemap tilemap, TileBase origTileBase, BoundsInt bounds, TilemapDBTileType tileLayerType, ref TileBase[] tileBases)
    {
        GetTileBasesByLayer(bounds, tileLayerType, origTileBase, ref tileBases);
        GenerateTiles(tilemap, bounds, tileBases);
    }

    /// <summary>
    /// Fills the buffer row by row, y outer and x inner, which is the order SetTilesBlock reads a
    /// block in.
    /// </summary>
    private void GetTileBasesByLayer(BoundsInt bounds, TilemapDBTileType tileType, TileBase fillTileBase, ref TileBase[] tileBases)
    {
        int minX = bounds.xMin;
        int minY = bounds.yMin;
        int maxY = bounds.yMax;
        int maxX = bounds.xMax;
        var index = 0;
            
        for (int i = minY; i < maxY; i++)
        {
            for (int j = minX; j < maxX; j++)
            {
                var hasTile = _tilemapDB.HasTile(SiblingIndex, j, i, tileType);
                tileBases[index] = hasTile ? fillTileBase : null;
                index++;
            }
        }
    }

    private void GenerateTiles(Tilemap tilemap, BoundsInt bounds, TileBase[] tileBases)
    {
        // Forces depth 1 so the block volume equals x*y, matching the buffer length even when the
        // bounds have zero depth.
        bounds.size = new Vector3Int(bounds.size.x, bounds.size.y, 1);
        tilemap.SetTilesBlock(bounds, tileBases);
    }

    /// <summary>
    /// Clears every layer of this zone over the bounds of every location, not just the zone's own
    /// area.
    /// </summary>
    private void ClearTiles()
    {
        foreach (LocationData location in DataManager.DataStorage.Locations)
        {
            int minX = location.Bounds.xMin;
            int minY = location.Bounds.yMin;
            int maxY = location.Bounds.yMax;
            int maxX = location.Bounds.xMax;
        
            for (int i = minY; i < maxY; i++)
            {
                for (int j = minX; j < maxX; j++)
                {
                    _tilemapDB.SetTile(SiblingIndex, j, i, false, TilemapDBTileType.ALL);
                }
            }
        }
    }

    /// <summary>
    /// Zones with a RenovationTime of 0 produce no save entry.
    /// </summary>
    public virtual ResourceZoneSaveSchema ToSaveSchema()
    {
        if (_config.RenovationTime == 0)
        {
            return null;
        }
        
        return new ResourceZoneSaveSchema()
        {
            ID = _config.ID,
            TilesBin = _tilemapDB.GetCompressedTiles(SiblingIndex),
        };
    }

    public virtual void ApplySave(ResourceZoneSaveSchema saveSchema)
    {
        if (saveSchema == null)
        {
            return;
        }

        // A non-empty explicit tile list takes precedence. It replaces the zone's main tiles, and
        // the compressed blob is ignored. Neither path renders.
        if (saveSchema.Tiles.Count > 0)
        {
            Vector3Int[] savedTiles = saveSchema.Tiles.
                Select(saveTile => saveTile.ToVector3Int()).
                ToArray();

            ClearTiles();
            SetTiles(savedTiles);
            return;
        }

        if (saveSchema.TilesBin.Length == 0)
        {
            return;
        }

        _tilemapDB.SetCompressedTiles(SiblingIndex, saveSchema.TilesBin);
    }
}
