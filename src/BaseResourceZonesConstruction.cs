/*
 * Gives a construction a square window of map cells around its node and marks each cell as
 * reachable, as counting toward efficiency, and as holding a tile of its source resource zone. The
 * window array is allocated once in Init and rewritten in place by UpdateResourceZoneInRadius,
 * which production, drag events and efficiency call before they read it. Production works on a
 * random reachable resource cell, renovation recipes fill empty reachable cells, and recipe
 * filtering depends on which kinds of cells exist. For renovated zones the window is sorted by
 * Perlin noise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALLENEX.TilemapDB;
using UnityEngine;

public class BaseResourceZonesConstruction : BaseRadiusedConstruction
{
    /// <summary>
    /// Scales world cell coordinates for Mathf.PerlinNoise, so neighbouring cells get close noise
    /// values.
    /// </summary>
    private const float NOISE_SCALE_FACTOR = 0.01f;
    protected TilemapDB _tilemapDB;
    protected ResourceZoneManager _resourceZoneManager;
    private bool HasAvailableResources => HasTiles(i => i.HasTile);
    private bool HasEmptyResourcesTile => HasTiles(i => !i.HasTile);
    private bool HasRenovationRecipes => Config.Recipes.Any(i => i.IsRenovation);
    /// <summary>
    /// Reused window of _sideRadiusSize squared entries, in grid order after each update unless it
    /// is sorted by noise.
    /// </summary>
    protected ResourceZoneRadiusTile[] _inRadiusTiles;
    private int _sourceResourceZoneSiblingIndex = -1;
    private int _sideRadiusSize;
    private BoundsInt _radiusBounds;
    private Vector3 _radiusBoundsCenter;
    public BaseResourceZone SourceResourceZone { get; private set; }
    public ResourceZoneRadiusTile CurrentResourceTile;
    /// <summary>
    /// Centre of the current cell, since a tile position is its lower-left corner.
    /// </summary>
    public Vector3 WorldTargetTilePos => (Vector3)CurrentResourceTile.Position + new Vector3(0.5f, 0.5f, 0f);
    private int _resourceTilesSpawnRow;

    public class ResourceZoneRadiusTile
    {
        public Vector3Int Position;
        public bool IsUnreachable;
        public bool IsEfficiency;
        public bool HasTile;
        public float NoiseFactor;
    }

    public override void Init(ConstructionData config, BaseNode baseNode)
    {
        _resourceZoneManager = ServiceLocator.Current.Get<ResourceZoneManager>();
        
        base.Init(config, baseNode);
        
        _tilemapDB = BaseNode.TilemapDB;
        SourceResourceZone = _resourceZoneManager.GetResourceZoneByType(Config.SourceResourceZone);
        _sourceResourceZoneSiblingIndex = SourceResourceZone.SiblingIndex;
        // The window side is the diameter plus a margin of 4, rounded up: InfluenceDiameter 6.5
        // gives 11, so the window has 121 entries.
        _sideRadiusSize = Mathf.CeilToInt(Config.InfluenceDiameter + 4);
        
        _inRadiusTiles = new ResourceZoneRadiusTile[_sideRadiusSize * _sideRadiusSize];
        for (int i = 0; i < _inRadiusTiles.Length; i++)
        {
            _inRadiusTiles[i] = new ResourceZoneRadiusTile();
        }
        
        // Tiles of any other zone present at this location later make a cell unreachable.
        _otherAvailableResourceZones = _resourceZoneManager.ResourceZones.Where(i =>
            i != SourceResourceZone && BaseNode.Construction.Location.GetResourceZones().Contains(i.Config)).ToList();
    }

    public override void Activate(bool isFromSave = false)
    {
        base.Activate(false);
        UpdateResourceZoneInRadius();
        // The sort comes after the update because the update refills entries in grid order.
        ResortInRadiusTiles();
    }

    protected override void OnNodeMouseDown(BaseNode baseNode)
    {
        base.OnNodeMouseDown(baseNode);
        // Efficiency stays visible while the node is held and is hidden again in OnNodeMouseUp.
        UpdateEfficiency();
        BaseNode.View.SetEfficiency(_efficiency);
        BaseNode.View.ShowEfficiency(true);
    }

    protected override void OnNodeChangePos(BaseNode baseNode)
    {
        UpdateEfficiency();
        base.OnNodeChangePos(baseNode);
    }

    protected override void OnNodeMouseUp(BaseNode baseNode)
    {
        base.OnNodeMouseUp(baseNode);
        ResortInRadiusTiles();
        BaseNode.View.ShowEfficiency(false);
    }

    protected override void OnNodeBackToLastEmptyPositionComplete(BaseNode baseNode)
    {
        UpdateResourceZoneInRadius();
        ResortInRadiusTiles();
        base.OnNodeBackToLastEmptyPositionComplete(baseNode);
    }

    private List<BaseResourceZone> _otherAvailableResourceZones;
    
    public virtual void UpdateResourceZoneInRadius()
    {
        var nodeCenter = BaseNode.Center;
        var radiusHalfSize = _sideRadiusSize / 2f;
        // The lower-left corner is floor(centre - side/2): centre (10.3, 4.7) with side 11 gives
        // (4, -1), covering x 4..14 and y -1..9.
        _radiusBounds.position = new Vector3Int(Mathf.FloorToInt(nodeCenter.x - radiusHalfSize), Mathf.FloorToInt(nodeCenter.y - radiusHalfSize));
        _radiusBounds.size = new Vector3Int(_sideRadiusSize, _sideRadiusSize);
        _radiusBoundsCenter = _radiusBounds.center;
        int xMax = _radiusBounds.xMax;
        int xMin = _radiusBounds.xMin;
        int yMax = _radiusBounds.yMax;
        int yMin = _radiusBounds.yMin;

        bool isRenovated = SourceResourceZone.Config.IsRenovated;
        var nodes = DataManager.GraphData.GraphLocationNodes[BaseNode.Construction.Location];   
        var links = DataManager.GraphData.GraphLocationLinks[BaseNode.Construction.Location];

        int current = 0;
        // Entries are filled column by column, with x outer and y inner, so index k gets the same
        // cell for a given corner whatever order an earlier sort left.
        for (int i = xMin; i < xMax; i++)
        {
            for (int j = yMin; j < yMax; j++)
            {
                ResourceZoneRadiusTile t = _inRadiusTiles[current];
                t.Position = new Vector3Int(i, j);
                t.IsUnreachable = false;
                // Each cell starts reachable and counted; each check below is skipped once a cell
                // is already unreachable.
                t.IsEfficiency = true;
                
                if (isRenovated)
                {
                    // The noise depends only on the world cell, so a cell keeps its value as the
                    // node moves; outside renovated zones NoiseFactor is left unchanged.
                    t.NoiseFactor = Mathf.PerlinNoise(i * NOISE_SCALE_FACTOR, j * NOISE_SCALE_FACTOR);
                }

                if (!t.IsUnreachable && IsTileOutsideRadius(i, j, nodeCenter, _radiusBoundsCenter))
                {
                    t.IsUnreachable = true;
                    t.IsEfficiency = false;
                }

                // Cells held by another zone, crossed by a link spline or covered by a node become
                // unreachable but still count for efficiency, unless the node overlap reports
                // isBlocked.
                if (!t.IsUnreachable && HasAnotherResourceZoneTile(i, j, _otherAvailableResourceZones))
                {
                    t.IsUnreachable = true;
                }

                if (!t.IsUnreachable && OverlapHelper.OverlapTileWithSplines(i, j, links))
                {
                    t.IsUnreachable = true;
                }

                bool isBlocked;
                if (!t.IsUnreachable && OverlapHelper.OverlapTileWithNodesWithCheckSelf(i, j, nodes, BaseNode, out isBlocked))
                {
                    t.IsUnreachable = true;
                    t.IsEfficiency = !isBlocked;
                }

                // HasTile is read for every cell, reachable or not, and callers filter on
                // reachability themselves.
                t.HasTile = _tilemapDB.HasTile(_sourceResourceZoneSiblingIndex, i, j);
                
                current++;
            }
        }
    }

    private bool IsTileOutsideRadius(int x, int y, Vector2 nodeCenter, Vector3 radiusBoundsCenter)
    {
        // Measures from the node centre to the point of the cell nearest the window centre,
        // against InfluenceRadius minus 0.75.
        return (Vector3.Distance(nodeCenter, ClosestPoint(x, y, radiusBoundsCenter)) > Config.InfluenceRadius - 0.75f);
    }

    private Vector3 ClosestPoint(int x, int y, Vector3 point)
    {
        // Clamps the point into the cell square [x, x+1] by [y, y+1]: for cell (3, 3) and point
        // (5.5, 5.5) the result is (4, 4).
        float a = Mathf.Max(x, Mathf.Min(x + 1, point.x));
        float b = Mathf.Max(y, Mathf.Min(y + 1, point.y));
        return new Vector3(a, b, 0f);
    }

    private bool HasAnotherResourceZoneTile(int x, int y, List<BaseResourceZone> resourceZones)
    {
        foreach (var resourceZone in resourceZones)
        {
            if (_tilemapDB.HasTile(resourceZone.SiblingIndex, x, y))
            {
                return true;
            }
        }
        
        return false;
    }

    private void ResortInRadiusTiles()
    {
        if (!SourceResourceZone.Config.IsRenovated)
        {
            return;
        }
        
        // The order is ascending by noise; AddResourceTile walks the array in whatever order it
        // currently has.
        Array.Sort(_inRadiusTiles, (e1, e2) => e1.NoiseFactor.CompareTo(e2.NoiseFactor));
    }

    protected virtual void SetCurrentResourceTile()
    {
        // Uniform random choice among reachable cells that hold a resource tile, or null when
        // there are none.
        var resourceRadiusTiles = FindAllTiles(i => i.HasTile);
        int resourceTileCount = resourceRadiusTiles.Count();
        if (resourceTileCount == 0)
        {
            CurrentResourceTile = null;
            return;
        }

        CurrentResourceTile = resourceRadiusTiles.ElementAt(UnityEngine.Random.Range(0, resourceTileCount));
    }

    protected override void StartProduction()
    {
        // A running, unpaused production keeps its cell; a paused or stopped one rescans the
        // window and picks again before base.StartProduction.
        if (IsProductionActive && !_productionLerp.IsPaused)
        {
            return;
        }
            
        UpdateResourceZoneInRadius();
        SetCurrentResourceTile();
        
        base.StartProduction();
    }

    protected override void FinishProduction()
    {
        // Renovation recipes add tiles after a fresh scan; every other recipe goes to the
        // HandleTileRemoving hook, which does nothing in this class.
        if (_currentProductionRecipe.IsRenovation)
        {
            UpdateResourceZoneInRadius();
            AddResourceTile();
        }
        
        if(!_currentProductionRecipe.IsRenovation)
        {
            HandleTileRemoving();
        }

        base.FinishProduction();
    }

    protected virtual void HandleTileRemoving()
    {}
    
    protected override List<ProductionRecipe> CustomCutProductionRecipeRules(List<ProductionRecipe> productionRecipes)
    {
        List<ProductionRecipe> productionRecipesWithLimits = new List<ProductionRecipe>();
        bool canRenovation = false;
        bool canMining = false;
        
        // All is true on an empty list, so an empty input with no empty reachable cell also
        // reports no space.
        if (productionRecipes.All(i => i.IsRenovation) && !HasEmptyResourcesTile)
        {
            SetProductionStatusMessage(ProductionStatusMessageType.NoEmptySpaceInStorage);
            
            return productionRecipesWithLimits;
        }
        
        foreach (var productionRecipe in productionRecipes)
        {
            // Renovation recipes need a renovation recipe in the config, an empty reachable cell
            // and IsEnableRenovation; other recipes need a reachable resource cell and
            // IsEnableMining.
            if (HasRenovationRecipes && HasEmptyResourcesTile && productionRecipe.IsRenovation && IsEnableRenovation())
            {
                productionRecipesWithLimits.Add(productionRecipe);
                canRenovation = true;
            }
            
            if (HasAvailableResources && !productionRecipe.IsRenovation && IsEnableMining())
            {                
                productionRecipesWithLimits.Add(productionRecipe);
                canMining = true;
            }
        }

        // Each kept recipe sets a flag, so an empty result leaves both flags false and sets both
        // messages, the mining one last.
        if (productionRecipesWithLimits.Count == 0 && !canRenovation)
        {
            SetProductionStatusMessage(ProductionStatusMessageType.NoEmptySpaceToRenovation);
        }

        if (productionRecipesWithLimits.Count == 0 && !canMining)
        {
            SetProductionStatusMessage(ProductionStatusMessageType.NoResourcesToMining);
        }
        
        return productionRecipesWithLimits;
    }

    protected virtual bool IsEnableRenovation()
    {
        return false;
    }

    protected virtual bool IsEnableMining()
    {
        return true;
    }

    private void AddResourceTile()
    {
        // Adds up to RenovationAmount tiles, visiting reachable empty cells in the array's current
        // order.
        if (!HasEmptyResourcesTile)
        {
            return;
        }
            
        var addCount = SourceResourceZone.Config.RenovationAmount;

        foreach (var inRadiusTile in _inRadiusTiles)
        {
            if (inRadiusTile.HasTile || inRadiusTile.IsUnreachable)
            {
                continue;
            }
            AddTileToGrid(inRadiusTile.Position);
            addCount--;
            if (addCount == 0)
            {
                return;
            }
        }
    }

    private void AddTileToGrid(Vector3Int pos)
    {
        // Marking the window entry lets later HasTile checks see the new tile before the next
        // rescan.
        _inRadiusTiles.First(i => i.Position == pos && !i.IsUnreachable).HasTile = true;
        SourceResourceZone.AddSingleTile(pos);
    }
    
    private IEnumerable<ResourceZoneRadiusTile> FindAllTiles(Predicate<ResourceZoneRadiusTile> predicate)
    {
        // The query is lazy, and SetCurrentResourceTile enumerates it twice, once for Count and
        // once for ElementAt.
        return _inRadiusTiles.Where(tile => predicate.Invoke(tile) && !tile.IsUnreachable);
    }
    
    private bool HasTiles(Predicate<ResourceZoneRadiusTile> predicate)
    {
        return _inRadiusTiles.Any(tile => predicate.Invoke(tile) && !tile.IsUnreachable);
    }

    public virtual void UpdateEfficiency()
    {
        UpdateResourceZoneInRadius();
        
        // Resource cells are measured against floor(InfluenceDiameter): a diameter of 6.5 gives 6,
        // so 4 reachable resource cells give 0.67 and 10 clamp to 1.
        int targetTileCount = Mathf.FloorToInt(Config.InfluenceDiameter);
        int currentTiles = Mathf.Clamp(_inRadiusTiles.Count(i => i.HasTile && !i.IsUnreachable), 0, targetTileCount);
        
        _efficiency = (float) currentTiles / targetTileCount;
        BaseNode.View.SetEfficiency(_efficiency);
    }
}
