/*
 * Shows the stock of a storage construction's location, grouped into one tab per available tier
 * and then by category. Init returns early for non-storage constructions; otherwise it builds the
 * tier-to-stuff map, sets up the tabs, and subscribes to storage replacements for counts and to
 * global stat updates for balance arrows. Each tab change rebuilds the category elements and rows
 * for that tier and refills _uiStuffList, which both update paths use. OnInspectorClose releases
 * the subscriptions and handlers that Init added.
 */
using CALLENEX.Data;
using System;
using System.Collections.Generic;
using Tokyo;
using UniRx;
using UnityEngine;
using System.Linq;

namespace CALLENEX.UI
{
    public class UIStorageInspectorWidget : UIBaseInspectorWidget
    {
        [Header("Storage Widget")]
        [SerializeField] private GraphData _graphData = default;

        [Space]
        [SerializeField] private UISliderTabs _uiSliderTabs = default;
        [SerializeField] private Transform _tiersContainer = default;
        private List<TierData> _tiersList;

        private readonly List<UIStuffRow> _uiStuffList = new List<UIStuffRow>();

        /// <summary>
        /// Maps each tier to the stuff types listed under it; a stuff type appears only under the
        /// first tier that offers it.
        /// </summary>
        private Dictionary<TierData, List<StuffType>> _stuffList = new Dictionary<TierData, List<StuffType>>();
        private CompositeDisposable _storageStorageObsrv = new CompositeDisposable();
        /// <summary>
        /// Kept across Init calls so the inspector reopens on the last tier viewed.
        /// </summary>
        private BaseDataSO _latestOpenTab;
        private MaintenanceManager _maintenanceManager;

        public override void Init(BaseConstruction baseConstruction)
        {
            // Non-storage constructions return before base.Init and make no subscriptions.
            if (!DataManager.Constructions.Storages.Contains(baseConstruction.Config))
            {
                return;
            }
            _maintenanceManager = ServiceLocator.Current.Get<MaintenanceManager>();
            // Init can run again for a new construction; without clearing, Dictionary.Add in
            // FillStuffList would throw on the repeated tier keys.
            _stuffList.Clear();
            _uiStuffList.Clear();
            _tiersList = DataManager.GetAvailableTiersInLocation(_graphData.CurrentLocation).ToList();
            FillStuffList();
            _uiSliderTabs.OnTabChange += OnTabChange;
            _uiSliderTabs.Init(_tiersList.ToList<BaseDataSO>(), _latestOpenTab, OnCustomLocalizationObjectCallback);

            _graphData.GlobalStuffStorage[_graphData.CurrentLocation.ID].ObserveReplace().Subscribe(x =>
            {
                UpdateStuffRow(x.Key, x.NewValue);
            }).AddTo(_storageStorageObsrv);

            _graphData.OnGlobalStatUpdated += UpdateStatusByGlobalStat;

            base.Init(baseConstruction);
        }

        private void FillStuffList()
        {
            var exceptList = new List<StuffType>();

            // Each tier keeps only stuffs not already taken by an earlier tier: if tier 1 offers A
            // and B and tier 2 offers B and C, tier 2 lists only C.
            foreach (var tier in _tiersList)
            {
                var stuffs = DataManager.GetAvailableStuffs(tier, _graphData.CurrentLocation).Except(exceptList).ToList();
                exceptList.AddRange(stuffs);
                _stuffList.Add(tier, stuffs);
            }

            if (_stuffList.Count == 0)
            {
                return;
            }
            var firstTier = _stuffList.Keys.FirstOrDefault();

            if (firstTier == null)
            {
                return;
            }

            // Stuffs from the location's nodes that no tier lists are added to the first tier, so
            // they still get a row; if D comes from a node and no tier offers it, D goes under
            // tier 1.
            List<StuffType> nodesStuff = DataManager.GetCurrentLocationOutGameplayNodesStuff();
            nodesStuff.RemoveAll(i => _stuffList[firstTier].Contains(i) || exceptList.Contains(i));
            _stuffList[firstTier].AddRange(nodesStuff);
        }

        private void UpdateStuffRow(StuffType stuff, int newValue)
        {
            UIStuffRow stuffRow = _uiStuffList.Find(i => i.SType == stuff);

            if (stuffRow == null)
            {
                return;
            }

            stuffRow.UpdateCount(newValue);
        }

        private string OnCustomLocalizationObjectCallback(BaseDataSO data)
        {
            if (data is TierData tierData)
            {
                // With five or more tiers the tabs use each tier's short term; with fewer, or for
                // non-tier data, the full term is used.
                if (_tiersList.Count > 4)
                {
                    return tierData.LocTermShort();
                }
            }

            return data.LocTerm();
        }

        private void UpdateStuffList(BaseDataSO targetTier)
        {
            // Only the rows of the tab being drawn are kept, so count and balance updates reach
            // the visible rows alone.
            _uiStuffList?.Clear();
            string currentLocationID = _graphData.CurrentLocation.ID;
            TierData tier = (TierData)targetTier;

            if (!_stuffList.ContainsKey(tier))
            {
                Debug.LogError("[CALLENEX] Incorrect _stuffList filled");
                return;
            }

            List<StuffType> stuffs = _stuffList[tier];

            // Distinct categories in enum order; each gets one category element holding its stuffs
            // in their list order.
            IOrderedEnumerable<CategoryType> categories = stuffs.Select(x => x.Category).Distinct().OrderBy(i => i);

            CollectionInstantiate.Update(_tiersContainer, categories, (UIStorageInspectorWidgetCategoryElement categoryElement, CategoryType category) =>
            {
                IEnumerable<StuffType> categoryStuffs = _stuffList[tier].Where(i => i.Category == category);

                categoryElement.SetName(category);

                CollectionInstantiate.Update(categoryElement.StuffsContainer, categoryStuffs, (UIStuffRow view, StuffType model) =>
                {
                    // Each row starts with the location's current stock and its storage limit, and
                    // is recorded for later updates.
                    view.Init(model, _graphData.GlobalStuffStorage[currentLocationID][model], _graphData.GlobalStuffStorageLimit[currentLocationID]);
                    _uiStuffList.Add(view);
                });
            });

            UpdateStatusByGlobalStat();
        }

        private void OnTabChange(BaseDataSO baseData)
        {
            UpdateStuffList(baseData);
            _latestOpenTab = baseData;
        }

        private void UpdateStatusByGlobalStat()
        {
            foreach (var stuffRow in _uiStuffList)
            {
                // Balance is the stat delta plus the maintenance deficit, so a delta of 5 and a
                // deficit of -3 give 2.
                int change = _graphData.GetGlobalStuffStatDelta(_graphData.CurrentLocation.ID, stuffRow.SType);
                change += _maintenanceManager.CalculateDeficit(_graphData.CurrentLocation.ID, stuffRow.SType);
                stuffRow.SetBalanceStatus(change);
            }
        }

        public override void OnInspectorClose()
        {
            // Undoes every subscription and handler that Init added.
            _uiStuffList?.Clear();
            _storageStorageObsrv?.Clear();
            _uiSliderTabs.OnTabChange -= OnTabChange;
            _graphData.OnGlobalStatUpdated -= UpdateStatusByGlobalStat;
            base.OnInspectorClose();
        }
    }
}
