/*
 * Keeps a queue of constructions waiting for maintenance and pays their cost from a per-location
 * global stuff storage. A construction joins through RequestMaintenance when its remaining
 * maintenance time would reach zero within one frame. Its location's queue is then processed at
 * once, and again whenever a stuff amount in that location's storage rises. Processing keeps only
 * constructions whose cost is affordable and that lie inside a storage radius, serves the lowest
 * uptime ratio first, and removes each served entry. The constructor subscribes to the locations
 * present at that time; Dispose clears those subscriptions.
 */
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

public class MaintenanceManager : IMPTService
{
    #region PRIVATE_MEMBERS

    /// <summary>
    /// This is one frame's duration, so a request is acted on in the frame where the remaining time
    /// would drop to zero or below.
    /// </summary>
    public static float MaintenanceTickTime => Time.deltaTime;
    
    private readonly GraphManager _graphManager;

    /// <summary>
    /// The queue is shared by all locations; HandleQueue filters it by location on each pass.
    /// </summary>
    private readonly List<BaseConstruction> _maintenanceQueue = new List<BaseConstruction>();
    /// <summary>
    /// Holds the storage subscriptions; UniRx Clear disposes and removes them.
    /// </summary>
    private CompositeDisposable _storageStorageObsrv = new CompositeDisposable();

    #endregion

    #region PUBLIC_METHODS

    public MaintenanceManager(GraphManager graphManager)
    {
        _graphManager = graphManager;

        // Subscriptions are made once, for the locations in the data storage when the manager is
        // constructed.
        foreach (var location in DataManager.DataStorage.Locations)
        {
            SubscribeToGlobalStuffChange(location);
        }
    }

    private void SubscribeToGlobalStuffChange(LocationData location)
    {
        DataManager.GraphData.GlobalStuffStorage[location.ID]
            .ObserveReplace()
            .Subscribe(x =>
            {
                // Only increases retrigger the queue, since a smaller amount cannot make a waiting
                // construction affordable.
                if (x.NewValue > x.OldValue)
                {
                    HandleQueue(location);
                }
            })
            .AddTo(_storageStorageObsrv);
    }

    public void Dispose()
    {
        _storageStorageObsrv?.Clear();
    }

    public void RequestMaintenance(BaseConstruction baseConstruction)
    {
        // Example: with 0.02 s left and a 0.016 s frame, 0.004 is positive and the call returns;
        // with 0.01 s left the result is negative and the construction is queued.
        if (baseConstruction.MaintenanceTimeLeft.Value - MaintenanceTickTime > 0)
        {
            return;
        }

        // The Contains check keeps a construction in the queue at most once, even when it is
        // requested on many frames.
        if (!_maintenanceQueue.Contains(baseConstruction))
        {
            _maintenanceQueue.Add(baseConstruction);
        }

        HandleQueue(baseConstruction.Location);
    }

    public void RemoveFromMaintenance(BaseConstruction baseConstruction)
    {
        if (_maintenanceQueue.Contains(baseConstruction))
        {
            _maintenanceQueue.Remove(baseConstruction);
        }
    }

    private void HandleQueue(LocationData location)
    {
        // Three filters run in order: same location, full maintenance cost available in storage,
        // and inside a storage radius; an empty result at any stage ends the pass.
        var currentLocationQueue = _maintenanceQueue.FindAll(i => i.Location == location);
        if (currentLocationQueue.Count == 0)
        {
            return;
        }

        var notEmptyGlobalStuff = currentLocationQueue.FindAll(
            i => DataManager.GraphData.IsGlobalStuffEnough(i.Location, i.Config.MaintenanceCost));
        if (notEmptyGlobalStuff.Count == 0)
        {
            return;
        }

        var insideStorageRadius = notEmptyGlobalStuff.FindAll(i => _graphManager.IsConstructionInsideStorageRadius(i));
        if (insideStorageRadius.Count == 0)
        {
            return;
        }

        // The ascending sort means constructions that produced for the smallest share of their
        // lifetime are served first when stock runs short.
        insideStorageRadius.Sort((n1, n2) =>
            CalculateUptime(n1).CompareTo(CalculateUptime(n2)));

        foreach (var cnst in insideStorageRadius)
        {
            DeliverMaintenance(cnst);
        }
    }

    private void DeliverMaintenance(BaseConstruction baseConstruction)
    {
        // Affordability is checked again because earlier deliveries in the same pass draw from the
        // shared storage. Example: storage holds 10 and two queued constructions need 6 each; both
        // pass HandleQueue's filter, but only the first is paid here.
        if (!DataManager.GraphData.IsGlobalStuffEnough(baseConstruction.Location, baseConstruction.Config.MaintenanceCost))
        {
            return;
        }

        DataManager.GraphData.DescStuff(baseConstruction.Location, baseConstruction.Config.MaintenanceCost);
        baseConstruction.MaintenanceDelivered();
        // Removing from the queue inside HandleQueue's loop is allowed because that loop walks a
        // list copied by FindAll.
        _maintenanceQueue.Remove(baseConstruction);
    }

    public float CalculateUptime(BaseConstruction baseConstruction)
    {
        // Uptime ratio is production uptime over seconds since the base node was born; e.g. 30 of
        // 60 seconds gives 0.5.
        return baseConstruction.ProductionUptime / (Time.time - baseConstruction.BaseNode.BornTime);
    }

    public int CalculateDeficit(string locationID, StuffType stuff)
    {
        var deficit = 0;
        foreach (var request in _maintenanceQueue.Where(i => i.Location.ID == locationID))
        {
            deficit += request.Config.MaintenanceCost.Where(i => i.Stuff == stuff)
                .Sum(costElement => costElement.Amount);
        }

        // Sums the amounts of one stuff type across every queued construction in the location and
        // returns the total negated, so a need of 3 plus 5 gives -8.
        return -deficit;
    }
    #endregion
}
