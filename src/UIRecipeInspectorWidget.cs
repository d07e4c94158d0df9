/*
 * Lists a construction's production recipes in the inspector with timers, progress bars and, for
 * resource zone constructions, an efficiency value. Init builds one row per recipe, hides rows
 * whose stuff is locked and, if the config asks, hides all rows until production starts. It then
 * subscribes to the construction's progress and effect events. Progress events show and update the
 * matching row, effect events refresh every row's time, and OnInspectorClose removes both
 * handlers.
 */
using System.Linq;
using I2.Loc;
using CALLENEX.Graph;
using Tokyo;
using UnityEngine;
using UnityEngine.UI;

public class UIRecipeInspectorWidget : UIBaseInspectorWidget
{
    [SerializeField] private GameObject    _recipesRootContainer;
    [SerializeField] private LayoutElement _widgetLayoutElement;
    [SerializeField] private Transform     _recipesContainer;
    [SerializeField] private Localize      _titleLocalize;
    [SerializeField] private Localize      _efficiencyLocalize;
    [SerializeField] private LocalizationParamsManager _efficiencyParamManager;
    
    private System.Collections.Generic.List<UIRecipesRow> _recipesRows;
    private BaseConstruction _baseConstruction;

    public override void Init(BaseConstruction baseConstruction)
    {
        // A construction with no positive production time returns before base.Init, so the widget
        // stays hidden.
        if (baseConstruction.Config.BaseProductionTime <= 0)
            return;

        _baseConstruction = baseConstruction;

        SetSectionActive(true);

        // CollectionInstantiate.Update pairs a row view with each recipe in the config and runs
        // the callback on it; the rows are kept for the event handlers.
        _recipesRows = CollectionInstantiate.Update(_recipesContainer, _baseConstruction.Config.Recipes, (UIRecipesRow view, ProductionRecipe model) =>
        {
            view.Init(_baseConstruction, model);
        }).ToList();

        // With this option the section starts hidden, and rows come back one at a time as progress
        // events arrive.
        if (_baseConstruction.Config.IsHideInactiveRecipes)
            HideAllRecipes();

        HideLockedRecipes();

        // These handlers are removed in OnInspectorClose.
        _baseConstruction.OnProductionProgressChange += OnProductionProgressChange;
        _baseConstruction.OnConstructionEffectsChange += OnConstructionEffectsChange;
        
        SetupEfficiencyStatus();
        
        base.Init(_baseConstruction);
    }

    private void OnConstructionEffectsChange(System.Collections.Generic.List<ConstructionEffect> effect)
    {
        // Effects can change production time, so every row recomputes its time from the
        // construction, and the row colours its timer against the base time.
        foreach (UIRecipesRow recipesRow in _recipesRows)
        {
            recipesRow.SetTime(_baseConstruction.GetProductionTime(recipesRow.Recipe));
        }
    }

    private void OnProductionProgressChange(ProductionRecipe recipe, float progress)
    {
        // With hidden inactive recipes, zero progress means production has stopped, so the whole
        // section is hidden again.
        if (_baseConstruction.Config.IsHideInactiveRecipes && Mathf.Approximately(progress, 0))
        {
            HideAllRecipes();
            return;
        }

        UpdateEfficiency();

        var recipeRow = _recipesRows.FirstOrDefault(i => i.Recipe == recipe);
        // For a Pillar construction, a recipe with no row of its own is shown by setting up the
        // first row again for that recipe.
        if(recipeRow == null && _baseConstruction.Config.ConstructionBehaviourGroup == ConstructionBehaviourGroupType.Pillar)
        {
            var firstRow = _recipesRows.FirstOrDefault();
            if(firstRow == null)
                return;
            firstRow.Init(_baseConstruction, recipe);
            recipeRow = firstRow;
        }
        
        if(recipeRow == null)
            return;
        
        SetSectionActive(true);

        // A row that was hidden, including a locked one, shows again once it reports progress.
        if (!recipeRow.gameObject.activeInHierarchy)
            recipeRow.gameObject.SetActive(true);

        recipeRow.SetProgress(progress);
    }
    
    private void SetSectionActive(bool isActive)
    {
        _recipesRootContainer.SetActive(isActive);
        // Ignoring layout lets a hidden section take no space in the inspector.
        _widgetLayoutElement.ignoreLayout = !isActive;
    }

    private void HideAllRecipes()
    {
        SetSectionActive(false);
        
        foreach (var recipeRow in _recipesRows)
        {
            recipeRow.gameObject.SetActive(false);
        }
    }

    private void HideLockedRecipes()
    {
        // The stuff types of the base node's locked pins; a recipe row is hidden if any of its
        // input or output stuff is one of them.
        var lockedStuffs =  (from pin in _baseConstruction.BaseNode.PinsList where !pin.Config.IsUnlocked select pin.Config.StuffType).ToList();

        foreach (var recipeRow in _recipesRows)
        {
            if (recipeRow.Recipe.In.Any(i => lockedStuffs.Contains(i.Stuff)) ||
                recipeRow.Recipe.Out.Any(x => lockedStuffs.Contains(x.Stuff)))
            {
                recipeRow.gameObject.SetActive(false);
            }
        }
    }
    
    private void SetupEfficiencyStatus()
    {
        // Only resource zone constructions show efficiency, and the title gets a trailing colon
        // only when no efficiency text follows it.
        var isResourceZoneConstruction = _baseConstruction is BaseResourceZonesConstruction || _baseConstruction is BaseRenovationResourceZonesConstruction;
        _efficiencyLocalize.gameObject.SetActive(isResourceZoneConstruction); 
        _titleLocalize.TermSuffix = isResourceZoneConstruction ? "" : ":";
        UpdateEfficiency();
    }
    
    private void UpdateEfficiency()
    {
        var perc = _baseConstruction.GetEfficiency().ConvertEfficiencyToPercent();
        // The percentage goes into the localized text's VALUE parameter.
        _efficiencyParamManager.SetParameterValue("VALUE", perc.ToString());
    }

    public override void OnInspectorClose()
    {
        // The check covers a widget whose Init returned early and so never subscribed.
        if (_baseConstruction != null)
        {
            _baseConstruction.OnProductionProgressChange -= OnProductionProgressChange;
            _baseConstruction.OnConstructionEffectsChange -= OnConstructionEffectsChange;
        }
        
        base.OnInspectorClose();
    }
}
