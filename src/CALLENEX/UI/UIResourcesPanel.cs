/*
 * Fills the resource bar with one row for each stuff type in the configured bar list that is
 * either available at the current location or output by its gameplay nodes. Each row is bound to
 * its storage amount and to the location's storage limit. On each location change it drops the old
 * storage subscription and subscribes to the new location's storage, so a replaced bar amount
 * rebuilds the bar; it then refreshes the output list and redraws. Completing the configured quest
 * refreshes the output list and redraws as well.
 */
using System.Collections.Generic;
using System.Linq;
using CALLENEX.Data;
using UniRx;
using UnityEngine;
using CALLENEX.Quests;
using Tokyo;

namespace CALLENEX.UI
{
    public class UIResourcesPanel : UIBasePanel
    {
        [SerializeField] private GraphData _graphData;
        [SerializeField] private DataStorage _dataStorage;
        [SerializeField] private QuestDataSO _onCompleteUpdateQuest;
        
        private readonly CompositeDisposable _resourcePanelObservers = new CompositeDisposable();
        private List<StuffType> _locationGameplayNodesOut = new List<StuffType>();
        
        public override void Init()
        {
            _onCompleteUpdateQuest.OnQuestComplete += OnTargetQuestCompleted;
            _graphData.OnCurrentMissionZoneChanged += UpdateSubscribes;
        }
        
        public override void Dispose()
        {
            _resourcePanelObservers?.Clear();

            _onCompleteUpdateQuest.OnQuestComplete -= OnTargetQuestCompleted;
            _graphData.OnCurrentMissionZoneChanged -= UpdateSubscribes;
        }

        private void UpdateBar()
        {
            var locationID = _graphData.CurrentLocation.ID;
            var availableStuffs = DataManager.GetAvailableStuffs(_graphData.CurrentLocation);
            // Keeps the order of ResourceBarStuffs, and a stuff present in both sources appears
            // once because FindAll tests each bar entry once.
            var displayStuffs = _dataStorage.ResourceBarStuffs.FindAll(i => availableStuffs.Contains(i) || _locationGameplayNodesOut.Contains(i));

            CollectionInstantiate.Update(
                transform,
                displayStuffs,
                (UIStuffRow view, StuffType model) =>
                {
                    view.Init(
                        model, 
                        _graphData.GlobalStuffStorage[locationID][model],
                        _graphData.GlobalStuffStorageLimit[locationID]
                    );
                }
            );
        }
        
        private void UpdateSubscribes(LocationData location)
        {
            _resourcePanelObservers?.Clear();

            _graphData.GlobalStuffStorage[location.ID].ObserveReplace()
                .Subscribe(x =>
                {
                    if (_dataStorage.ResourceBarStuffs.Contains(x.Key))
                    {
                        UpdateBar();
                    }
                })
                .AddTo(_resourcePanelObservers)
                .AddTo(this);
            
            UpdateLocationGameplayNodeOut();
            UpdateBar();
        }

        private void OnTargetQuestCompleted(QuestDataSO q)
        {
            UpdateLocationGameplayNodeOut();
            UpdateBar();
        }
        
        private void UpdateLocationGameplayNodeOut()
        {
            _locationGameplayNodesOut.Clear();
            _locationGameplayNodesOut = DataManager.GetCurrentLocationOutGameplayNodesStuff();
        }
    }
}
