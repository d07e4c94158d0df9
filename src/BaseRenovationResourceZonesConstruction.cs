/*
 * Adds two player toggles, renovation and mining, to the resource-zone construction; they decide
 * which recipes may run and how renovation is weighted against the rest. In a renovated zone a
 * mining production keeps working one current tile for ResourcesByTile runs and then removes it,
 * with _cutProductionsLess counting the runs. Turning a mode off restarts production when the
 * running recipe is of that kind. Efficiency compares reachable cells to 90% of the efficiency
 * area and is recomputed at most once per frame, and the save keeps both toggles and the counter.
 */
using System.Collections.Generic;
using System.Linq;
using Tokyo;
using Tokyo.Math;
using UnityEngine;

public class BaseRenovationResourceZonesConstruction : BaseResourceZonesConstruction
{
    private const float EFFICIENCY_AREA_THRESHOLD = 0.9f;

    protected bool IsRenovationEnable { get; set; }

    /// <summary>
    /// Mining runs left on the current tile before it is removed; it is reset to ResourcesByTile in
    /// Init and after each removal.
    /// </summary>
    private int _cutProductionsLess;
    /// <summary>
    /// Cleared and refilled on each UpdateResourceZoneInRadius call while the zone allows
    /// outsiders.
    /// </summary>
    private readonly List<Vector3Int> _prevInRadiusTiles = new List<Vector3Int>();
    protected bool IsMiningEnable { get; set; } = true;

    private int _lastFrameEfficiencyUpdate = -1;

    
    public override void Init(ConstructionData config, BaseNode baseNode)
    {
        IsRenovationEnable = config.IsRenovationDefault;
        IsMiningEnable = config.IsMiningDefault;

        // AdditionalApplySave expects the renovation handler at index 0 and the mining handler at
        // index 1, so these two are added first and in this order.
        InspectorButtonHandlers.Add(new UIConstructionInspectorButtonHandler(
            config.RenovationTerm.LocTerm(),
            true,
            config.IsRenovationDefault,
            ToggleRenovationMode
        ));
        InspectorButtonHandlers.Add(new UIConstructionInspectorButtonHandler(
            config.MiningTerm.LocTerm(),
            true,
            config.IsMiningDefault,
            ToggleMiningMode
        ));
        
        base.Init(config, baseNode);
        
        _cutProductionsLess = SourceResourceZone.Config.ResourcesByTile;
    }

    public override void UpdateResourceZoneInRadius()
    {
        bool outsidersOn = SourceResourceZone.CanHaveOutsiders();
        if (outsidersOn)
        {
            // The snapshot has to come before base.UpdateResourceZoneInRadius, which rewrites
            // every entry of _inRadiusTiles in place.
            _prevInRadiusTiles.Clear();
            foreach (var inRadiusTile in _inRadiusTiles.Where(i => i.HasTile && !i.IsUnreachable))
            {
                _prevInRadiusTiles.Add(inRadiusTile.Position);
            }
        }

        base.UpdateResourceZoneInRadius();
        
        if (outsidersOn)
        {
            var renovationResourceZone = (RenovationResourceZone) SourceResourceZone;
            renovationResourceZone?.UpdateOutsidersList(_prevInRadiusTiles, ref _inRadiusTiles);
        }
    }

    protected override void SetCurrentResourceTile()
    {
        // A new tile is picked only when the counter is full or no tile is set. With
        // ResourcesByTile 3, one tile is picked, three mining finishes bring the counter from 3 to
        // 0, the tile is removed and the counter returns to 3, and the next start picks a new
        // tile.
        if (_cutProductionsLess == SourceResourceZone.Config.ResourcesByTile
            || CurrentResourceTile == null)
        {
            base.SetCurrentResourceTile();
        }
    }

    protected override void HandleTileRemoving()
    {
        // FinishProduction calls this after a non-renovation recipe; in zones that are not
        // renovated no tile is consumed.
        if (!SourceResourceZone.Config.IsRenovated)
        {
            return;
        }
        
        _cutProductionsLess--;
        if (_cutProductionsLess > 0 || CurrentResourceTile == null)
        {
            return;
        }

        SourceResourceZone.RemoveSingleTile(CurrentResourceTile.Position);
        _cutProductionsLess = SourceResourceZone.Config.ResourcesByTile;
    }

    protected void ToggleRenovationMode(UIConstructionInspectorButtonHandler handler)
    {
        IsRenovationEnable = !IsRenovationEnable;
        handler.ToggleState = IsRenovationEnable;
        HandleProductionOnModeChange(IsRenovationEnable, true);
    }

    protected void ToggleMiningMode(UIConstructionInspectorButtonHandler handler)
    {
        IsMiningEnable = !IsMiningEnable;
        handler.ToggleState = IsMiningEnable;
        HandleProductionOnModeChange(IsMiningEnable, false);
    }

    private void HandleProductionOnModeChange(bool modeStatus, bool isCorrectActiveRecipes)
    {
        // isCorrectActiveRecipes is true for the renovation toggle and false for mining, so the
        // restart below runs only when the current recipe is of the kind just switched off, and
        // aborting then starting lets a recipe of the other kind be chosen.
        if (modeStatus && !IsProductionActive)
        {
            StartProduction();
        }
        else if(!modeStatus && IsProductionActive && _currentProductionRecipe.IsRenovation == isCorrectActiveRecipes)
        {
            AbortProduction();
            StartProduction();
        }
    }

    protected override bool IsEnableRenovation()
    {
        return IsRenovationEnable;
    }

    protected override bool IsEnableMining()
    {
        return IsMiningEnable;
    }

    protected override List<ProductionRecipe> CutOutOfStorageLimitsRecipes(List<ProductionRecipe> recipes)
    {
        List<ProductionRecipe> productionRecipes = new List<ProductionRecipe>();
        foreach (var recipe in recipes)
        {
            // Renovation recipes pass only while renovation is on; every other recipe goes on to
            // the base storage filter.
            if (!recipe.IsRenovation || (recipe.IsRenovation && IsRenovationEnable))
            {
                productionRecipes.Add(recipe);
            }
        }
        
        return base.CutOutOfStorageLimitsRecipes(productionRecipes);
    }

    protected override ProductionRecipe RollRecipe(List<ProductionRecipe> productionRecipes)
    {
        // The pick is uniform unless renovation is on and the list holds both renovation and other
        // recipes.
        if (!IsRenovationEnable)
        {
            return productionRecipes[Random.Range(0, productionRecipes.Count)];
        }

        var renovationRecipe = productionRecipes.FirstOrDefault(i => i.IsRenovation);
        if (renovationRecipe == null)
        {
            return productionRecipes[Random.Range(0, productionRecipes.Count)];
        }

        List<ProductionRecipe> weightedRecipes = new List<ProductionRecipe>();
        weightedRecipes.Add(renovationRecipe);
        
        List<ProductionRecipe> notRenovationRecipes = productionRecipes.FindAll(i => !i.IsRenovation);
        if (notRenovationRecipes.Count == 0)
        {
            return productionRecipes[Random.Range(0, productionRecipes.Count)];
        }

        // The weighted list holds one renovation entry plus the other recipes repeated.
        // RenovationAmount 3 becomes 2, so with two mining recipes the list has 1 + 4 = 5 entries
        // and renovation comes up 1 time in 5; RenovationAmount 1 stays 1.
        var renovationAmount = SourceResourceZone.Config.RenovationAmount;
        if (renovationAmount > 1)
        {
            renovationAmount--;
        }
        
        for (int j = 0; j < renovationAmount; j++)
        {
            weightedRecipes.AddRange(notRenovationRecipes);    
        }

        return weightedRecipes[Random.Range(0, weightedRecipes.Count)];
    }

    public override void UpdateEfficiency()
    {
        // A second call in the same frame returns without rescanning and keeps the value already
        // computed.
        if (_lastFrameEfficiencyUpdate == Time.frameCount)
        {
            return;
        }
        
        _lastFrameEfficiencyUpdate = Time.frameCount;
        UpdateResourceZoneInRadius();
        
        // Reachable cells are measured against 90% of the efficiency cells, rounded up. With 100
        // efficiency cells the target is 90, so 45 reachable cells give 0.5 before easing and 95
        // clamp to 1.
        int totalAvailable = _inRadiusTiles.Count(i => !i.IsUnreachable);
        // Every reachable tile counts for efficiency, so with none counting none is reachable
        // either; the denominator is kept at one or more and that gives 0, not NaN.
        int totalEfficiency = Mathf.CeilToInt(_inRadiusTiles.Count(i => i.IsEfficiency) * EFFICIENCY_AREA_THRESHOLD);
        
        _efficiency = TokyoEasings.Ease(Mathf.Clamp01((float)totalAvailable / Mathf.Max(totalEfficiency, 1)));

        BaseNode.View.SetEfficiency(_efficiency);
    }
    
    protected override NodeSaveSchema.ConstructionSchema AppendToSaveSchema(NodeSaveSchema.ConstructionSchema schema)
    {
        schema.IsEnableRenovation = IsRenovationEnable;
        schema.IsEnableMining = IsMiningEnable;
        schema.CutProductionsLess = _cutProductionsLess;

        return schema;
    }

    protected override void AdditionalApplySave(NodeSaveSchema nodeSaveSchema)
    {
        if (nodeSaveSchema.Construction.IsEnableRenovation != IsRenovationEnable)
        {
            // Toggling through the stored handlers, rather than setting the flags directly, also
            // updates the button state and can start or restart production.
            ToggleRenovationMode(InspectorButtonHandlers[0]);
        }
        
        if (nodeSaveSchema.Construction.IsEnableMining != IsMiningEnable)
        {
            ToggleMiningMode(InspectorButtonHandlers[1]);
        }
        
        _cutProductionsLess = nodeSaveSchema.Construction.CutProductionsLess;
    }
}
