/*
 * Runs the build menu window. On open it keeps only the chain buttons whose construction belongs
 * to the current location and whose research and quest locks are lifted, fills the tier tabs and
 * hooks tab and button events. A tab change shows that tier's buttons and selects one. A button
 * click shows its construction schema and records it in a per-location memory, so reopening the
 * window returns to the last tier and button. Details for one construction show cost rows that
 * recolor as the location's storage changes. OnDisable removes the hooks that Open adds, so they
 * are not doubled across opens.
 */
using CALLENEX.Data;
using CALLENEX.Quests;
using CALLENEX.Research;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using Tokyo;
using UniRx;
using UnityEngine;

namespace CALLENEX.UI
{
    public class UIBuildMenu : UIBaseWindow
    {
        [SerializeField] private GraphData _graphData;

        [Header("Chain Buttons")]
        [SerializeField] private Transform _chainButtonsRoot;

        [Header("Schema")]
        [SerializeField] private UIBuildMenuSchema _schemaViewer;

        [Header("Category Tabs")]
        [SerializeField] private UISliderTabs _uiSliderTabs;

        [Header("Details Area")]
        [SerializeField] private I2.Loc.Localize _detailsAreaTitleLoc;
        [SerializeField] private GameObject _detailsAreaContainer;
        [SerializeField] private GameObject _detailsAreaRecipesContainer;
        [SerializeField] private GameObject _detailsAreaMaintenanceContainer;
        [SerializeField] private TextMeshProUGUI _recipesTimer;

        [Space]
        [SerializeField] private Transform _costRowContainer;
        [SerializeField] private Transform _maintenanceRowContainer;
        [SerializeField] private Transform _recipesRowContainer;

        /// <summary>
        /// Rows built by the last ShowDetails. HandleResourcesStatus looks up rows here by stuff
        /// type.
        /// </summary>
        private List<UIStuffRow> _costList = new List<UIStuffRow>();
        /// <summary>
        /// After Open, holds only the buttons that passed the location, research and quest checks.
        /// OnDisable unsubscribes this same list.
        /// </summary>
        private List<UIBuildMenuChainButton> _chainButtons;
        /// <summary>
        /// Holds the storage subscription of the details currently shown. It is cleared before each
        /// new ShowDetails and on disable, so only one construction's rows are refreshed.
        /// </summary>
        private CompositeDisposable _storageStorageObsrv = new CompositeDisposable();
        private ResearchManager _researchManager;
        private QuestManager _questManager;

        /// <summary>
        /// Per-location memory of the last tier and the last button per tier. OnDisable leaves it
        /// alone, so it outlives closing the window; only Dispose empties it.
        /// </summary>
        private readonly Dictionary<LocationData, LatestOpenLocationData> _latestOpen = new Dictionary<LocationData, LatestOpenLocationData>();

        public override void Open(UIManager uiManager, UIBaseWindowParams windowParams, UIWindowEvents windowEvents)
        {
            _researchManager = ServiceLocator.Current.Get<ResearchManager>();
            _questManager = ServiceLocator.Current.Get<QuestManager>();

            // Passing true includes inactive children, so buttons hidden by an earlier open are
            // checked again.
            _chainButtons = _chainButtonsRoot.GetComponentsInChildren<UIBuildMenuChainButton>(true).ToList();

            var disabledChainButtons = new List<UIBuildMenuChainButton>();

            var constructions = _graphData.CurrentLocation.GetLocationConstructions();

            // Each check below hides the button and marks it for removal, and continue skips the
            // later checks once one fails.
            foreach (var button in _chainButtons)
            {
                if (!constructions.Contains(button.TargetConfig))
                {
                    button.gameObject.SetActive(false);
                    disabledChainButtons.Add(button);
                    continue;
                }

                if (button.TargetConfig.UnlockByResearch != null && !_researchManager.IsResearchAvailable(button.TargetConfig.UnlockByResearch))
                {
                    button.gameObject.SetActive(false);
                    disabledChainButtons.Add(button);
                    continue;
                }

                if (button.TargetConfig.UnlockByQuest != null && !button.TargetConfig.UnlockByQuest.IsComplete)
                {
                    button.gameObject.SetActive(false);
                    disabledChainButtons.Add(button);
                    continue;
                }
            }

            // Example: of five buttons, two hidden above leaves three. Only these get the click
            // handler and take part in tab changes and selection.
            _chainButtons = _chainButtons.Except(disabledChainButtons).ToList();

            foreach (var button in _chainButtons)
            {
                button.OnButtonClick += OnBuildMenuChainButtonClick;
            }

            _questManager.SendEvent(QuestEventType.UI, DataManager.QuestUIEventTypes.OpenBuildMenu);

            // Read before the tabs are filled; null means this location has no remembered tier
            // yet.
            var latestTier = GetLatestOpenTier();

            // Subscribed before Init, so a tab change raised inside Init already reaches
            // OnTabChange.
            _uiSliderTabs.OnTabChange += OnTabChange;
            _uiSliderTabs.Init(new List<BaseDataSO>(DataManager.GetAvailableTiersInLocation(_graphData.CurrentLocation)), latestTier);

            // On a first visit to this location nothing is remembered, so the first usable button
            // is selected, when one passed the filter.
            if (latestTier == null && _chainButtons.Count > 0)
            {
                OnBuildMenuChainButtonClick(_chainButtons[0]);
            }

            base.Open(uiManager, windowParams, windowEvents);
            OnWindowOpened?.Invoke();
        }

        public override void Dispose()
        {
            base.Dispose();
            // Forgets the remembered tiers and buttons for every location.
            _latestOpen.Clear();
        }

        private void OnDisable()
        {
            // Drops the storage subscription of the shown details, so it stops recoloring rows
            // while the window is off.
            _storageStorageObsrv?.Clear();

            foreach (var button in _chainButtons)
            {
                button.OnButtonClick -= OnBuildMenuChainButtonClick;
            }

            _uiSliderTabs.OnTabChange -= OnTabChange;
            HideDetails();
        }

        /// <summary>
        /// Records btn as the latest for the current location and its tier. A first call creates
        /// the record; later calls move the latest tier and overwrite that tier's button. Example:
        /// clicking X of tier T1 and then Y of T2 gives latest tier T2 with buttons {T1: X, T2: Y}.
        /// Clicking Z of T1 next gives latest tier T1 with {T1: Z, T2: Y}.
        /// </summary>
        private void SetLatestOpen(BaseDataSO baseTier, UIBuildMenuChainButton btn)
        {
            // A tier that is not TierData is logged and ignored, and the memory stays as it was.
            var tierData = baseTier as TierData;

            if (tierData == null)
            {
                Debug.LogError("[CALLENEX] UIBuildMenu: Missing tier set attempt");
                return;
            }

            if (_latestOpen.ContainsKey(_graphData.CurrentLocation) == false)
            {
                _latestOpen.Add(_graphData.CurrentLocation, new LatestOpenLocationData(tierData, btn));
            }
            else
            {
                _latestOpen[_graphData.CurrentLocation].LatestOpenTier = tierData;
                _latestOpen[_graphData.CurrentLocation].LatestOpenButtons[tierData] = btn;
            }
        }

        private BaseDataSO GetLatestOpenTier()
        {
            if (_latestOpen.TryGetValue(_graphData.CurrentLocation, out var latestOpen) == false)
            {
                return null;
            }

            return latestOpen.LatestOpenTier;
        }

        /// <summary>
        /// Returns the button last chosen in the given tier at the current location, or null when
        /// the location or that tier has no record.
        /// </summary>
        private UIBuildMenuChainButton GetLatestOpenButton(BaseDataSO baseTier)
        {
            if (_latestOpen.ContainsKey(_graphData.CurrentLocation) == false)
            {
                return null;
            }

            var tierData = baseTier as TierData;

            if (_latestOpen[_graphData.CurrentLocation].LatestOpenButtons.ContainsKey(tierData))
            {
                return _latestOpen[_graphData.CurrentLocation].LatestOpenButtons[tierData];
            }

            return null;
        }

        /// <summary>
        /// Shows only the buttons of the chosen tier, then selects, in order of preference, the
        /// button last chosen in that tier or the first button of that tier in _chainButtons. When
        /// the tier has no button, it logs an error and hides details.
        /// </summary>
        private void OnTabChange(BaseDataSO baseData)
        {
            foreach (var button in _chainButtons)
            {
                button.EnableByCategory(baseData);
            }

            // Trying to open latest opened buttons if it were opened before at least ones
            var latestOpenedButton = GetLatestOpenButton(baseData);

            if (latestOpenedButton != null)
            {
                OnBuildMenuChainButtonClick(latestOpenedButton);
                return;
            }

            // Open first button if total new in this category
            var firstTierButton = _chainButtons.FirstOrDefault(i => i.Tier == baseData);

            if (firstTierButton != null)
            {
                OnBuildMenuChainButtonClick(firstTierButton);
                return;
            }

            Debug.LogError($"UIBuildMenu: Nothing buttons in {baseData} found");
            HideDetails();
        }

        /// <summary>
        /// Highlights only btn and shows its construction schema to its TreeDepth. A btn not in
        /// _chainButtons deselects every button and records nothing. Details from any earlier hover
        /// are hidden afterwards.
        /// </summary>
        private void OnBuildMenuChainButtonClick(UIBuildMenuChainButton btn)
        {
            foreach (var b in _chainButtons)
            {
                bool isSelect = b == btn;
                b.SetToggleStatus(isSelect);

                if (isSelect)
                {
                    _schemaViewer.Show(this, btn.TargetConfig, btn.TreeDepth);
                    SetLatestOpen(btn.Tier, btn);
                }
            }

            HideDetails();
        }

        /// <summary>
        /// Fills the details area for one construction; the hover on a build button calls this.
        /// </summary>
        public void ShowDetails(ConstructionData config)
        {
            // Ends the subscription of the construction shown before, so its rows stop updating.
            _storageStorageObsrv?.Clear();

            _detailsAreaContainer.gameObject.SetActive(true);
            _detailsAreaTitleLoc.Term = config.LocTerm();
            _recipesTimer.text = StringHelper.ParseTime(config.BaseConstructionTime);

            CollectionInstantiate.Update(_recipesRowContainer, config.Recipes, (UIRecipesRow view, ProductionRecipe recipe) =>
            {
                view.Init(config, recipe);
            });

            // The recipes block is hidden when the construction has no recipes; the maintenance
            // block below follows the same rule.
            _detailsAreaRecipesContainer.SetActive(config.Recipes.Count > 0);

            // Cost elements
            _costList = CollectionInstantiate.Update(_costRowContainer, config.CostList, (UIStuffRow view, CostElement model) =>
            {
                view.Init(model.Stuff, 0, model.Amount);
            }).ToList();

            // The first coloring pass runs now against the _costList just filled. Later passes
            // come from the subscription below.
            HandleResourcesStatus(config);

            // ObserveReplace fires when a value already stored under a key in this location's
            // storage is replaced. Each such change reruns the cost coloring for this
            // construction.
            _graphData.GlobalStuffStorage[_graphData.CurrentLocation.ID].ObserveReplace().Subscribe(x =>
            {
                HandleResourcesStatus(config);
            }).AddTo(_storageStorageObsrv);

            // Maintenance cost
            CollectionInstantiate.Update(_maintenanceRowContainer, config.MaintenanceCost, (UIStuffRow view, CostElement element) =>
            {
                view.Init(element, 0);
            });

            _detailsAreaMaintenanceContainer.SetActive(config.MaintenanceCost.Count > 0);
        }

        /// <summary>
        /// For each cost, shows the stored amount on its row and colors the row light when the
        /// location has enough and negative otherwise. When a cost has no matching row the method
        /// returns, so rows for later costs keep their previous values.
        /// </summary>
        private void HandleResourcesStatus(ConstructionData config)
        {
            foreach (var cost in config.CostList)
            {
                var uiStuffRow = _costList.Find(i => i.SType == cost.Stuff);

                if (uiStuffRow == null)
                {
                    return;
                }

                var isEnough = _graphData.IsGlobalStuffEnough(DataManager.GraphData.CurrentLocation, cost);

                var count = _graphData.GlobalStuffStorage[DataManager.GraphData.CurrentLocation.ID][cost.Stuff];

                uiStuffRow.UpdateCount(count);

                Color color = isEnough ? ColorHelper.LightUIColor : ColorHelper.NegativeUIColor;

                uiStuffRow.SetColor(color);
            }
        }

        public void HideDetails()
        {
            _detailsAreaContainer.gameObject.SetActive(false);
        }

        /// <summary>
        /// One location's memory: the latest tier opened there and, for each tier, the last button
        /// chosen. The constructor seeds both with the first selection.
        /// </summary>
        private class LatestOpenLocationData
        {
            public TierData LatestOpenTier;
            public Dictionary<TierData, UIBuildMenuChainButton> LatestOpenButtons = new Dictionary<TierData, UIBuildMenuChainButton>();

            public LatestOpenLocationData(TierData tierData, UIBuildMenuChainButton chainButton)
            {
                LatestOpenTier = tierData;
                LatestOpenButtons.Add(tierData, chainButton);
            }
        }
    }
}
