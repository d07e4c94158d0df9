/*
 * Runs the research window, which shows one tab per research category and a details panel for the
 * research under the pointer. Open resets the panel, tells the quest system the menu was opened,
 * and builds the tabs from the distinct categories of available researches. Each tab change
 * refills the item list with that category's researches, and every item gets this menu so hovering
 * can call ShowDetails or HideDetails. ShowDetails draws the cost rows and subscribes to the
 * current location's storage so counts and colours follow stock changes; that one subscription is
 * dropped on the next ShowDetails or on OnDisable.
 */
using I2.Loc;
using CALLENEX.Data;
using CALLENEX.Quests;
using CALLENEX.Research;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using Tokyo;
using UniRx;
using UnityEngine;


namespace CALLENEX.UI
{
    public class UIResearchMenu : UIBaseWindow
    {
        [SerializeField] private GraphData _graphData = default;

        [Space]
        [SerializeField] private UISliderTabs _uiSliderTabs = default;
        [SerializeField] private Transform _researchItemsContainer = default;

        [Header("Details Area")]
        [SerializeField] private Localize _detailsAreaTitleLoc = default;
        [SerializeField] private Localize _detailsCostLocationLoc = default;
        [SerializeField] private Localize _detailsAreaDescriptionLoc = default;
        [SerializeField] private TextMeshProUGUI _detailsTimeText = default;
        [SerializeField] private GameObject _detailsAreaContainer = default;
        [SerializeField] private Transform _costRowContainer = default;

        [SerializeField] private List<UITerm> _categories = new List<UITerm>();

        private ResearchManager _researchManager;
        /// <summary>
        /// Kept across Open calls and passed to the tabs' Init, so reopening the window returns to
        /// the last category shown.
        /// </summary>
        private BaseDataSO _selectedTab;
        /// <summary>
        /// Holds only the details panel's storage subscription; it is cleared before each new one,
        /// so only the hovered research's costs are tracked.
        /// </summary>
        private readonly CompositeDisposable _globalStuffStorageObsrv = new CompositeDisposable();
        private List<UIStuffRow> _costList = new List<UIStuffRow>();

        private void OnDisable()
        {
            // Open subscribes again every time, so both the subscription and the tab handler must
            // be released here, or a reopened window would run each handler twice.
            _globalStuffStorageObsrv?.Clear();
            _uiSliderTabs.OnTabChange -= OnTabChange;
        }

        public override void Open(UIManager uiManager, UIBaseWindowParams windowParams, UIWindowEvents windowEvents)
        {
            HideDetails();
            _researchManager = ServiceLocator.Current.Get<ResearchManager>();
            ServiceLocator.Current.Get<QuestManager>().SendEvent
            (
                QuestEventType.UI,
                DataManager.QuestUIEventTypes.OpenResearchMenu,
                null
            );
            // Distinct gives one tab per category even when several researches share it; the cast
            // fits the tab control's list of BaseDataSO.
            var types = DataManager.GetAvailableResearches().Select(i => (BaseDataSO)i.Category).Distinct().ToList();
            // The handler is attached before Init, so any tab change raised while the tabs
            // initialise already reaches OnTabChange.
            _uiSliderTabs.OnTabChange += OnTabChange;
            _uiSliderTabs.Init(types, _selectedTab, null);
            _detailsCostLocationLoc.Term = DataManager.GraphData.CurrentLocation.LocTerm();
            base.Open(uiManager, windowParams, windowEvents);
            OnWindowOpened?.Invoke();
        }

        private void OnTabChange(BaseDataSO baseData)
        {
            _selectedTab = baseData;

            // Filters by reference to the chosen category; for example, three available researches
            // with two in category X give two items on tab X.
            List<ResearchConfigSO> configs = DataManager.GetAvailableResearches().Where(i => i.Category == baseData).ToList();

            CollectionInstantiate.Update(_researchItemsContainer, configs, (UIResearchMenuItem view, ResearchConfigSO model) =>
            {
                view.Init(model, _researchManager, this);
            });
        }

        public void ShowDetails(ResearchConfigSO config)
        {
            // Drops the subscription made for the previously hovered research before subscribing
            // for this one.
            _globalStuffStorageObsrv?.Clear();
            _detailsAreaContainer.gameObject.SetActive(true);
            _detailsAreaTitleLoc.Term = config.NameTerm;
            _detailsAreaDescriptionLoc.Term = config.DescriptionTerm;
            _detailsTimeText.text = StringHelper.ParseTime(config.Time);
            // Rows are created with a count of 0; HandleResourcesStatus sets the real stock right
            // after, and _costList is kept so rows can be found by stuff type.
            _costList = CollectionInstantiate.Update(_costRowContainer, config.Cost, (UIStuffRow view, CostElement model) =>
            {
                view.Init(model.Stuff, 0, model.Amount);
            }).ToList();
            HandleResourcesStatus(config);

            // ObserveReplace fires when an existing entry in this location's storage gets a new
            // value, and each firing recolours all cost rows of the shown research.
            _graphData.GlobalStuffStorage[DataManager.GraphData.CurrentLocation.ID].ObserveReplace()
            .Subscribe(x =>
            {
                HandleResourcesStatus(config);
            }).AddTo(_globalStuffStorageObsrv);
        }

        private void HandleResourcesStatus(ResearchConfigSO config)
        {
            foreach (CostElement cost in config.Cost)
            {
                UIStuffRow uiStuffRow = _costList.Find(i => i.SType == cost.Stuff);

                if (uiStuffRow == null)
                {
                    // Returning here ends the whole loop, so any cost after a missing row keeps
                    // its previous count and colour.
                    return;
                }

                bool isEnough = _graphData.IsGlobalStuffEnough(DataManager.GraphData.CurrentLocation, cost);
                int stuffValue = _graphData.GlobalStuffStorage[DataManager.GraphData.CurrentLocation.ID][cost.Stuff];

                uiStuffRow.UpdateCount(stuffValue);

                // A cost with enough stock at the current location gets the light colour, any
                // shortfall gets the negative colour.
                Color targetColor = isEnough ? ColorHelper.LightUIColor : ColorHelper.NegativeUIColor;

                uiStuffRow.SetColor(targetColor);
            }
        }

        public void HideDetails()
        {
            _detailsAreaContainer.gameObject.SetActive(false);
        }
    }
}
