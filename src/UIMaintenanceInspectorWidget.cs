/*
 * Shows a construction's maintenance costs in one recipe row, with a progress bar for the time
 * left. Costs turn red when the construction has stopped for lack of maintenance and local stock
 * can't cover them. Init subscribes to timer and storage changes, and OnInspectorClose clears both
 * subscription groups.
 */
using System.Collections.Generic;
using CALLENEX.Data;
using CALLENEX.Graph;
using CALLENEX.UI;
using UniRx;
using UnityEngine;

public class UIMaintenanceInspectorWidget : UIBaseInspectorWidget
{
    [SerializeField] private GraphData _graphData;

    [Header("Maintenance Widget")]
    [SerializeField] private UIRecipesRow _recipesRow;

    private List<UIStuffShort> _costsList = new List<UIStuffShort>();
    private readonly CompositeDisposable _maintenanceProgressObsrv = new CompositeDisposable();
    private readonly CompositeDisposable _storageStorageObsrv = new CompositeDisposable();

    private BaseConstruction _baseConstruction;

    public override void Init(BaseConstruction baseConstruction)
    {
        // A construction with no maintenance cost returns before base.Init, so the widget stays
        // hidden.
        if (baseConstruction.Config.MaintenanceCost.Count == 0)
            return;

        _baseConstruction = baseConstruction;

        _costsList = _recipesRow.Init(_baseConstruction.Config);
        
        // The bar shows the part of the cycle left: for example, 30 seconds left of a 60-second
        // cycle gives 0.5, and values outside 0..1 are clamped.
        _baseConstruction.MaintenanceTimeLeft
            .ObserveEveryValueChanged(x => x.Value)
            .SubscribeWithState(DataManager.GraphData.BaseMaintenanceTime, (timeLeft, cycle) =>
            {
                _recipesRow.SetProgress(Mathf.Clamp01(timeLeft / cycle));
            })
            .AddTo(_maintenanceProgressObsrv);

        HandleMaintenanceAvailability();
        // Any replaced entry in the current location's global stock triggers a recolor, so the red
        // marks follow storage changes while the inspector is open.
        _graphData.GlobalStuffStorage[_graphData.CurrentLocation.ID]
            .ObserveReplace()
            .Subscribe(_ => HandleMaintenanceAvailability())
            .AddTo(_storageStorageObsrv);
        
        base.Init(_baseConstruction);
    }

    private void HandleMaintenanceAvailability()
    {
        foreach (var costRow in _costsList)
        {
            var col = ColorHelper.LightUIColor;
            // A cost can only turn red while the status is NoMaintenance; in every other status
            // each cost shows the light colour.
            if (_baseConstruction.ProductionStatus == ProductionStatusType.NoMaintenance)
            {
                var foundCost = _baseConstruction.Config.MaintenanceCost.Find(i => i.Stuff == costRow.SType);
                col = !_graphData.IsGlobalStuffEnough(_graphData.CurrentLocation, foundCost)
                    ? ColorHelper.NegativeUIColor
                    : ColorHelper.LightUIColor;
            }
            costRow.SetColor(col);
        }
    }

    public override void OnInspectorClose()
    {
        // Clear disposes the subscriptions but keeps both composites usable, so the next Init can
        // add new ones.
        _maintenanceProgressObsrv?.Clear();
        _storageStorageObsrv?.Clear();
        base.OnInspectorClose();
    }
}
