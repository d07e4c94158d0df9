/*
 * Registers the given data storage and graph data with DataManager, logs which content set is
 * available, then completes. Commands that read DataManager, such as EndGameCommand in its
 * constructor, need this to have run first.
 */
using CALLENEX.Data;
using Tokyo.Command;
using UnityEngine;

public class LoadDataCommand : BaseCommand
{
    private readonly DataStorage _dataStorage;
    private readonly GraphData _graphData;

    public LoadDataCommand(DataStorage dataStorage, GraphData graphData)
    {
        _dataStorage = dataStorage;
        _graphData = graphData;
    }

    protected override void ExecInternal()
    {
        DataManager.SetDataStorages(_dataStorage, _graphData);
        if (_dataStorage.AvailableContent == default)
        {
            Debug.Log("[CALLENEX] Available Content: pc_prod");
        }
        else
        {
            Debug.Log("[CALLENEX] Available Content: " + _dataStorage.AvailableContent.ID);
        }

        NotifyComplete();
    }
}
