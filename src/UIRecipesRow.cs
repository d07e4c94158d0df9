/*
 * One UI row that shows either a recipe, with input and output stuff, a timer and a progress bar,
 * or a construction's maintenance costs in the input container alone. The recipe setups store a
 * base time, and SetTime compares the effective time with it to show and colour the difference.
 */
using System.Collections.Generic;
using System.Linq;
using CALLENEX.UI;
using TMPro;
using Tokyo;
using UnityEngine;
using UnityEngine.UI;

public class UIRecipesRow : MonoBehaviour
{
    [SerializeField] private Transform _inputStuffContainer;
    [SerializeField] private Transform _outputStuffContainer;
    [SerializeField] private TextMeshProUGUI _timer;
    [SerializeField] private Slider _slider;

    private float _baseProductionTime;
    public ProductionRecipe Recipe { get; private set; }

    /// <summary>
    /// Here the effective time is the config's own time, so the timer shows no difference.
    /// </summary>
    public void Init(ConstructionData constructionData, ProductionRecipe recipe)
    {
        Init(constructionData, recipe, constructionData.GetProductionTime(recipe.IsRenovation));
    }

    /// <summary>
    /// This uses the construction's effective time for the recipe, so active effects show up as a
    /// difference.
    /// </summary>
    public void Init(BaseConstruction baseConstruction, ProductionRecipe recipe)
    {
        Init(baseConstruction.Config, recipe, baseConstruction.GetProductionTime(recipe));
    }

    private void Init(ConstructionData constructionData, ProductionRecipe recipe, float effectedTime)
    {
        Recipe = recipe;
        _outputStuffContainer.gameObject.SetActive(true);

        // A renovation recipe whose inputs all have no stuff shows no inputs; an empty input list
        // also passes All and shows nothing.
        var inCosts = recipe.In.All(i => i.Stuff == null) && recipe.IsRenovation
                ? new List<CostElement>()
                : recipe.In;

        CollectionInstantiate.Update(_inputStuffContainer, inCosts,   (UIStuffShort view, CostElement model) =>
        {
            // A cost with no stuff is drawn from the construction's source resource zone.
            InitView(view, model, constructionData.SourceResourceZone);
        });
        
        CollectionInstantiate.Update(_outputStuffContainer, recipe.Out,  (UIStuffShort view, CostElement model) =>
        {
            InitView(view, model, constructionData.SourceResourceZone);
        });


        // The base time is kept so later SetTime calls can show the change caused by effects.
        _baseProductionTime = constructionData.GetProductionTime(recipe.IsRenovation);
        SetTime(effectedTime);

        _timer.gameObject.SetActive(true);
        SetProgress(0);
    }

    /// <summary>
    /// Maintenance mode: costs fill the input container, outputs and timer are hidden, and the cost
    /// views are returned so the caller can colour them.
    /// </summary>
    public List<UIStuffShort> Init(ConstructionData constructionData)
    {
        var allRows = CollectionInstantiate.Update(_inputStuffContainer, constructionData.MaintenanceCost,   (UIStuffShort view, CostElement model) =>
        {
            InitView(view, model, constructionData.SourceResourceZone);
        });

        _outputStuffContainer.gameObject.SetActive(false);
        _timer.gameObject.SetActive(false);
        SetProgress(0);
        
        return allRows.ToList();
    }

    private void InitView(UIStuffShort view, CostElement cost, ResourceZoneDataSO resourceZoneData)
    {
        if (cost.Stuff == null)
        {
            view.Init(resourceZoneData);
            return;
        }

        view.Init(cost);
    }

    public void SetProgress(float progress)
    {
        // Rows without a slider just skip the progress update.
        if (_slider == null)
            return;

        _slider.value = progress;
    }

    public void SetTime(float effectedTime)
    {
        // For example, with a base of 60 seconds, an effective 75 shows the time plus "(+15)" in
        // the negative colour, 45 shows "(-15)" in the positive colour, and a near-equal time
        // shows only the time in the light colour.
        if (Mathf.Approximately(_baseProductionTime, effectedTime))
        {
            _timer.text = effectedTime.ParseTime();
            _timer.color = ColorHelper.LightUIColor;
        }
        else if (_baseProductionTime < effectedTime)
        {
            _timer.text = effectedTime.ParseTime() + "(+" + (effectedTime - _baseProductionTime).ParseTime() + ")";
            _timer.color = ColorHelper.NegativeUIColor;
        }
        else if (_baseProductionTime > effectedTime)
        {
            _timer.text = effectedTime.ParseTime() + "(-" + (_baseProductionTime - effectedTime).ParseTime() + ")";
            _timer.color = ColorHelper.PositiveUIColor;
        }
    }
}
