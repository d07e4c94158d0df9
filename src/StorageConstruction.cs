/*
 * Storage node whose stock is the shared global pool of its location rather than its own counts,
 * so all storages in one location act as one stock. Activation subscribes to replacements in that
 * pool and reports a drop in any count as an income change; received items raise the pool and a
 * quest collect event. Every link event ends in TransferStuff, which picks a random outgoing link
 * from all storages in the location, takes one unit from the pool and hands it to the link.
 */
using System.Collections.Generic;
using System.Linq;
using Amulet.Collections;
using CALLENEX.Quests;
using UnityEngine;
using UniRx;

public class StorageConstruction : BaseRadiusedConstruction
{
    #region private fields

    private System.IDisposable _storageChangeObsrv;
    private QuestManager _questManager;

    #endregion

    public override void Activate(bool isFromSave = false)
    {
        // The incoming flag only decides the radius production start below; the base activation is
        // always passed false.
        base.Activate(false);

        // An earlier subscription is disposed first so reactivation does not subscribe twice.
        _storageChangeObsrv?.Dispose();
        _storageChangeObsrv = DataManager.GraphData.GlobalStuffStorage[Location.ID].ObserveReplace().Subscribe(x =>
        {
            // Only decreases trigger a notification; increases are handled by OnTransferReceiving.
            if (x.NewValue < x.OldValue)
            {
                OnIncomeStorageChange(x.Key);
            }
        }).AddTo(this);

        _questManager = ServiceLocator.Current.Get<QuestManager>();

        // Only a storage placed fresh, not loaded from a save, starts production for nodes in its
        // influence radius.
        if (!isFromSave)
        {
            GraphManager.Instance().StartProductionInRadius(Location, BaseNode.Center, Config.InfluenceRadius);
        }
    }

    private void OnDestroy()
    {
        _storageChangeObsrv?.Dispose();
        _storageChangeObsrv = null;
    }

    protected override void ShowRadiusOnInit()
    {
        ShowRadius(false);
    }

    protected override void OnNodeMouseDown(BaseNode baseNode)
    {
        GraphManager.Instance().ShowAllStorageRadius(true);
        base.OnNodeMouseDown(baseNode);
    }

    protected override void OnNodeMouseUp(BaseNode baseNode)
    {
        GraphManager.Instance().ShowAllStorageRadius(false);
        base.OnNodeMouseUp(baseNode);
    }

    protected override List<ProductionRecipe> CustomCutProductionRecipeRules(List<ProductionRecipe> productionRecipes)
    {
        // Recipes with Any on both input and output are removed from the passed list itself, and
        // that same list is returned.
        productionRecipes.RemoveAll(i =>
            i.In.Any(inStuff => inStuff.Stuff == DataManager.StuffTypes.Any) &&
            i.Out.Any(outStuff => outStuff.Stuff == DataManager.StuffTypes.Any));

        return productionRecipes;
    }

    protected override void TransferStuff(StuffType stuff)
    {
        // For Any every concrete candidate is kept; for a concrete type only pairs with that type
        // remain.
        var availableTransferLinks = stuff == DataManager.StuffTypes.Any
            ? AvailableStorageOutTransferLinks(stuff)
            : AvailableStorageOutTransferLinks(stuff).Where(i => i.stuff == stuff).ToList();

        if (availableTransferLinks.Count == 0)
            return;

        var linkInfoTuple = availableTransferLinks.GetOneRandom();

        // One unit leaves the location pool before the link carries it; an abort returns it
        // through TransferAbort.
        DataManager.GraphData.DescStuff(Location, linkInfoTuple.stuff, 1);
        OnOutcomeStorageChange(linkInfoTuple.stuff);
        linkInfoTuple.link.TransferStuff(linkInfoTuple.stuff);
    }

    private List<(BaseLink link, StuffType stuff)> AvailableStorageOutTransferLinks(StuffType stuff)
    {
        var availableTransferLinks = new List<(BaseLink link, StuffType stuff)>();

        // Because the pool is shared, outgoing links of every storage in the same location, this
        // one included, are candidates.
        var storageConstructions =
            DataManager.GraphData.GetConstructionByType<StorageConstruction>().FindAll(i => i.Location == Location);

        foreach (var storageConstruction in storageConstructions)
        {
            availableTransferLinks.AddRange(storageConstruction.AvailableOutTransferLinks(stuff));
        }

        // Placeholder Any entries are dropped, leaving only concrete types that can be taken from
        // the pool.
        availableTransferLinks.RemoveAll(i => i.stuff == DataManager.StuffTypes.Any);

        return availableTransferLinks;
    }

    protected override bool IsStuffEnoughToTransfer(StuffType stuffType)
    {
        // A send needs at least one unit of the type in the location pool.
        return DataManager.GraphData.IsGlobalStuffEnough(Location, stuffType, 1);
    }

    public override void OnRemoteStorageChange(BaseLink link, StuffType stuff)
    {
        StartTransfer(link, stuff);
    }

    public override void OnLinksAvailabilityChange(BaseLink link, StuffType stuff)
    {
        StartTransfer(link, stuff);
    }

    public override void OnTransferComplete(BaseLink link, StuffType stuff)
    {
        StartTransfer(link, stuff);
    }

    public override void OnTransferReceiving(BaseLink link, StuffType stuff)
    {
        // A received item raises the pool by one, reports a collect event for the quest system,
        // then sending is retried.
        DataManager.GraphData.IncStuff(Location, stuff, 1);

        OnIncomeStorageChange(stuff);
        _questManager.SendEvent(QuestEventType.Collect, stuff,Location);
        StartTransfer(link, stuff);
    }

    public override void TransferAbort(StuffType stuff)
    {
        // An aborted unit goes back to the pool with no limit check.
        DataManager.GraphData.IncStuff(Location, stuff, 1);
    }

    public override void OnNodeConnected(BaseLink link)
    {
        StartTransfer(link, link.LinkStuffType);
    }

    private void StartTransfer(BaseLink link, StuffType stuff)
    {
        TransferStuff(stuff);
    }
}
