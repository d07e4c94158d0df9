/*
 * Relay node that passes items through: it holds an income and outcome count for every concrete
 * stuff type and turns each received item into an output through one-in, one-out recipes. Outputs
 * leave along outgoing links, with Any-Any links expanded into one candidate per stocked type, and
 * when nothing can be sent it asks upstream suppliers to send more. Each link event handler goes
 * through StartTransfer, which attempts a send and, for an idle Any-Any link, forwards the same
 * event upstream along every link on its input pins.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Amulet.Collections;
using CALLENEX.Quests;
using UnityEngine;
using UniRx;

public class PillarConstruction : BaseConstruction
{
    /// <summary>
    /// One limit, read from the first output pin, applies to each stuff type, so the config needs
    /// at least one output pin.
    /// </summary>
    private int StorageLimit => Config.PinsOut[0].StorageLimit;

    public override void Init(ConstructionData config, BaseNode baseNode)
    {
        base.Init(config, baseNode);

        foreach (var stuff in DataManager.DataStorage.Stuffs)
        {
            // Null entries and Any are skipped, so both storages hold only concrete types, each
            // starting at 0.
            if (stuff == null || stuff == DataManager.StuffTypes.Any)
                continue;

            IncomeStorage.Add(stuff, 0);
            OutcomeStorage.Add(stuff, 0);
        }
    }

    protected override List<ProductionRecipe> CustomCutProductionRecipeRules(
        List<ProductionRecipe> productionRecipes
    )
    {
        // The offered recipes are ignored; one rule is built per stuff type instead.
        var rules = new List<ProductionRecipe>();

        foreach (var incomeStorageData in IncomeStorage.Where(i => i.Value > 0))
        {
            // A type gets a rule only if it has income and its outcome is below the limit; with
            // limit 5, income Wood 3 and outcome Wood 2 give one Wood to Wood rule, while outcome
            // Wood 5 gives none.
            if (OutcomeStorage[incomeStorageData.Key] < StorageLimit)
            {
                var rule = new ProductionRecipe();
                var inOut = new CostElement(incomeStorageData.Key, 1);

                rule.In.Add(inOut);
                rule.Out.Add(inOut);

                rules.Add(rule);
            }
        }

        return rules;
    }

    protected override int GetStorageLimitByStuff(StuffType stuffType)
    {
        var resultStorageLimit = StorageLimit;

        if (IsProductionActive)
        {
            var outCostElement = _currentProductionRecipe.Out.Find(i => i.Stuff == stuffType);

            if (outCostElement != null)
            {
                // Space for what the running recipe will output is reserved; with limit 5 and a
                // recipe making 1 Wood, Wood's limit becomes 4 and other types stay at 5.
                resultStorageLimit -= outCostElement.Amount;
            }
        }

        return resultStorageLimit;
    }

    protected override ProductionRecipe RollRecipe(List<ProductionRecipe> productionRecipes)
    {
        // The upper bound of the integer Range overload is exclusive, so any index from 0 to Count
        // minus 1 can be picked.
        return productionRecipes[UnityEngine.Random.Range(0, productionRecipes.Count)];
    }

    public override void OnTransferReceiving(BaseLink link, StuffType stuff)
    {
        // Each arriving item adds one to income and starts production at once.
        IncomeStorage[stuff]++;

        OnIncomeStorageChange(stuff);
        StartProduction();
    }

    protected override void TransferStuff(StuffType stuff)
    {
        List<(BaseLink link, StuffType stuff)> availableTransferLinks = AvailableOutTransferLinks();

        // Все, что ANY ANY
        var anyAnyLinks = availableTransferLinks.FindAll(i => i.stuff == DataManager.StuffTypes.Any);

        // Добавляем к найденым линкам ANY ANY линки каждый OutComеStuffType
        foreach (var anyAnyLink in anyAnyLinks)
        {
            // Each Any-Any link gets one concrete candidate per type with stock on hand that the
            // link is ready to carry; the placeholder Any entries are removed afterwards.
            foreach (var outStuffType in OutcomeStorage.Where(i =>
                i.Key != DataManager.StuffTypes.Any && i.Value > 0))
            {
                if (anyAnyLink.link.IsReadyToTransfer(outStuffType.Key))
                {
                    availableTransferLinks.Add((anyAnyLink.link, outStuffType.Key));
                }
            }
        }

        // Удаляем все ANY ANY
        availableTransferLinks.RemoveAll(i => i.stuff == DataManager.StuffTypes.Any);

        // Если нет исходящих линков, то запрашиваем ресурсы
        if (availableTransferLinks.Count == 0)
        {
            // With nothing to send, upstream nodes are prompted instead and no count changes.
            RequestIncomeTransfer();
            return;
        }

        var randTransferData = availableTransferLinks.GetOneRandom();

        // The outcome count drops before the link carries the item; if the transfer is aborted,
        // TransferAbort puts it back.
        OutcomeStorage[randTransferData.stuff]--;
        OnOutcomeStorageChange(randTransferData.stuff);
        randTransferData.link.TransferStuff(randTransferData.stuff);

        // Sending freed outcome space, so production may start again.
        StartProduction();
    }

    private void RequestIncomeTransfer()
    {
        foreach (var pin in BaseNode.PinsList.Where(pin =>
            pin.Config.PinType == PinType.In && pin.Links.Count > 0))
        {
            foreach (var link in pin.Links)
            {
                // Each upstream construction is told its remote storage changed for the link's
                // stuff type, so it retries sending; links without an output pin are skipped.
                link.OutPin?.BaseNode.Construction.OnRemoteStorageChange(link, link.LinkStuffType);
            }
        }
    }

    public override void TransferAbort(StuffType stuff)
    {
        // The item comes back only while the outcome count is below the limit.
        if (OutcomeStorage[stuff] < StorageLimit)
            OutcomeStorage[stuff]++;
    }

    public override void OnNodeConnected(BaseLink link)
    {
        StartTransfer(link, baseLink =>
        {
            // Upstream nodes receive the node-level connect event, not the construction-level one.
            baseLink.OutPin?.BaseNode.OnNodeConnected(baseLink);
        });
    }

    public override void OnRemoteStorageChange(BaseLink link, StuffType stuff)
    {
        StartTransfer(link,
            baseLink => { baseLink.OutPin?.BaseNode.Construction.OnRemoteStorageChange(baseLink, stuff); });
    }

    public override void OnLinksAvailabilityChange(BaseLink link, StuffType stuff)
    {
        StartTransfer(link,
            baseLink => { baseLink.OutPin?.BaseNode.Construction.OnLinksAvailabilityChange(baseLink, stuff); });
    }

    public override void OnTransferComplete(BaseLink link, StuffType stuff)
    {
        StartTransfer(link,
            baseLink => { baseLink.OutPin?.BaseNode.Construction.OnTransferComplete(baseLink, stuff); });
    }

    private void StartTransfer(BaseLink link, Action<BaseLink> outFunc)
    {
        // A send is tried first, using the link's own stuff type.
        TransferStuff(link.LinkStuffType);

        // transfer out pillar
        if (link.IsAnyAnyLink())
        {
            // An Any-Any link that is already transferring stops the event from going further
            // upstream.
            if (link.IsTransferActive)
                return;

            foreach (var pin in BaseNode.PinsList.Where(pin =>
                pin.Config.PinType == PinType.In && pin.Links.Count > 0))
            {
                foreach (var inLink in pin.Links)
                {
                    // The same event is replayed on every upstream link so items pulled through
                    // the pillar keep flowing.
                    outFunc(inLink);
                }
            }
        }
    }
}
