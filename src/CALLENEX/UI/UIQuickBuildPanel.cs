/*
 * Drives the quick-build bar. Each construction button is shown only when the current location
 * offers it and its unlock quest and research, if set, are complete. Each button is tinted and
 * enabled by whether the location's storage covers its cost. A link-type slider, common or train,
 * appears once the train quest completes and sets the graph's link behaviour. Availability is
 * recomputed on location change, quest completion and research completion. A location change also
 * subscribes to that location's storage, so a replaced amount refreshes the button costs and, for
 * the train cost's stuff, the train tab.
 */
using System.Collections.Generic;
using System.Linq;
using CALLENEX.Data;
using CALLENEX.Graph;
using CALLENEX.Quests;
using CALLENEX.Research;
using UnityEngine;
using Tokyo;
using UniRx;

namespace CALLENEX.UI
{
    public class UIQuickBuildPanel : UIBasePanel
    {
        [SerializeField] private GraphData _graphData;
        [SerializeField] private UISliderTabs _linksSliderTabs;
        [SerializeField] private BaseDataSO _commonLinkOption;
        [SerializeField] private BaseDataSO _trainLinkOption;

        [Space, SerializeField] private List<UIQuickBuildPanelBuildButton> _buttons = new List<UIQuickBuildPanelBuildButton>();
        [Space, SerializeField] private QuestDataSO _trainUnlockQuest;

        private QuestManager _questManager;
        private ResearchManager _researchManager;
        
        private CostElement _trainBuildCost;
        public override void Init()
        {
            _questManager = ServiceLocator.Current.Get<QuestManager>();
            _researchManager = ServiceLocator.Current.Get<ResearchManager>();
            
            _graphData.OnCurrentMissionZoneChanged += OnCurrentMissionZoneChanged;
            _questManager.OnQuestComplete += OnQuestComplete;
            _researchManager.OnResearchComplete += OnResearchComplete;

            foreach (var btn in _buttons)
            {
                btn.Init();
            }

            // The train link cost, read once at Init. HandleTrainCostStuffChange checks storage
            // against it, and the storage subscription watches for changes to its stuff.
            _trainBuildCost = DataManager.DataStorage.LinkBuildCost
                .FirstOrDefault(i => i.BehaviourType == LinkBehaviourType.Train)
                .Cost;
            
            // Runs once at Init so that the buttons and the slider match the starting location
            // before any event fires.
            HandleAvailableElements();
        }

        public override void Dispose()
        {
            _graphData.OnCurrentMissionZoneChanged -= OnCurrentMissionZoneChanged;
            _questManager.OnQuestComplete -= OnQuestComplete;
            _researchManager.OnResearchComplete -= OnResearchComplete;
            _linksSliderTabs.OnTabChange -= OnLinkTabChanged;
            _linksSliderTabs.Dispose();

            _globalStorageObsrv?.Clear();
        }

        private void OnCurrentMissionZoneChanged(LocationData location)
        {
            // Drops the previous location's storage subscription before subscribing to the new
            // one; Clear leaves the composite usable for the next add.
            _globalStorageObsrv?.Clear();

            HandleAvailableElements();
            // ObserveReplace fires when an existing key's value is replaced, so amount changes to
            // stuff already in this storage are seen.
            DataManager.GraphData.GlobalStuffStorage[location.ID].ObserveReplace()
                .Subscribe(x =>
                {
                    HandleButtonsCostStuffChange();

                    if (x.Key == _trainBuildCost.Stuff)
                    {
                        HandleTrainCostStuffChange();
                    }
                })
                .AddTo(_globalStorageObsrv);
            
            // Refreshes once right away, because the subscription only reacts to later
            // replacements.
            HandleButtonsCostStuffChange();
            HandleTrainCostStuffChange();
        }

        private void OnQuestComplete(QuestDataSO quest)
        {
            HandleAvailableElements();
        }
        
        private void OnResearchComplete(ResearchConfigSO obj)
        {
            HandleAvailableElements();
        }

        private void HandleAvailableElements()
        {
            var constructions = _graphData.CurrentLocation.GetLocationConstructions();

            foreach (var btn in _buttons)
            {
                // Hidden when the construction is not offered here, or when its set unlock quest
                // or research is still incomplete; a null unlock counts as unlocked.
                if (!constructions.Contains(btn.Construction))
                {
                    btn.gameObject.SetActive(false);
                }
                else if (btn.Construction.UnlockByQuest != null && !btn.Construction.UnlockByQuest.IsComplete)
                {
                    btn.gameObject.SetActive(false);
                }
                else if (btn.Construction.UnlockByResearch != null && !btn.Construction.UnlockByResearch.IsComplete)
                {
                    btn.gameObject.SetActive(false);
                }
                else
                {
                    btn.gameObject.SetActive(true);
                }
            }

            // The slider is set up once, on the first pass after the train quest is complete;
            // IsInit keeps later passes from adding the handler again.
            if (!_linksSliderTabs.IsInit && _trainUnlockQuest.IsComplete)
            {
                _linksSliderTabs.OnTabChange += OnLinkTabChanged;
                _linksSliderTabs.Init(
                    new List<BaseDataSO>
                    {
                        _commonLinkOption,
                        _trainLinkOption
                    }
                );
                
                _linksSliderTabs.gameObject.SetActive(true);
                // Colours the new train tab at once rather than waiting for a storage change.
                HandleTrainCostStuffChange();
            }
        }

        private void OnLinkTabChanged(BaseDataSO linkType)
        {
            // Any tab other than the common option counts as the train option.
            var behaviourType = linkType == _commonLinkOption
                ? LinkBehaviourType.Common
                : LinkBehaviourType.Train;
            
            _graphData.SetCurrentLinkBehaviourType(behaviourType);
        }

        private void HandleButtonsCostStuffChange()
        {
            foreach (var btn in _buttons)
            {
                btn.UpdateButton();
            }
        }

        private void HandleTrainCostStuffChange()
        {
            // Before the slider is set up there is no train tab to colour.
            if (!_linksSliderTabs.IsInit)
            {
                return;
            }
            
            var isStuffsEnough = DataManager.GraphData.IsGlobalStuffEnough(
                DataManager.GraphData.CurrentLocation, 
                _trainBuildCost
            );

            var iconColor = isStuffsEnough
                ? ColorHelper.LightUIColor
                : ColorHelper.NegativeUIColor;
            
            // Index 1 is the train tab, matching the order in which the slider was built.
            _linksSliderTabs.GetElementByIndex(1).SetIconColor(iconColor);
        }

        /// <summary>
        /// Holds the current location's storage subscription; it is cleared on every location
        /// change and in Dispose.
        /// </summary>
        private readonly CompositeDisposable _globalStorageObsrv = new CompositeDisposable();
    }
}
