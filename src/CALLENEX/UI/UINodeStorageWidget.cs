/*
 * Inspector widget listing a construction's input and output storage as stuff rows, plus its
 * source resource zone if it has one. Init returns early for storage constructions. It also
 * returns early when there is no resource zone and neither storage holds a stuff with a matching
 * unlocked pin. Otherwise it shows the needed panels, sets their grid column counts and builds
 * rows for each storage. Each non-empty storage gets a subscription to value replacements that
 * updates row counts and, for Pillar constructions, toggles row visibility. All subscriptions
 * share _storageObsrv and are cleared in OnInspectorClose.
 */
using System.Collections.Generic;
using System.Linq;
using Tokyo;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace CALLENEX.UI
{
    public class UINodeStorageWidget : UIBaseInspectorWidget
    {
        /// <summary>
        /// Cap on rows shown per storage; counted separately for the input and output sides.
        /// </summary>
        private const int MAX_VISIBLE_STUFFS = 14;

        [Header("Storage Widget")]
        [SerializeField] private GameObject _inRootContainer = default;
        [SerializeField] private GameObject _outRootContainer = default;

        [SerializeField] private Transform _inStuffContainer = default;
        [SerializeField] private Transform _outStuffContainer = default;
        [SerializeField] private GridLayoutGroup _inGridLayout = default;
        [SerializeField] private GridLayoutGroup _outGridLayout = default;

        [SerializeField] private UIResourceZoneWidgetElement _resourceZoneContainer = default;

        private readonly List<UIStuffRow> _inStuffList = new List<UIStuffRow>();
        private readonly List<UIStuffRow> _outStuffList = new List<UIStuffRow>();
        private BaseConstruction _baseConstruction;
        private CompositeDisposable _storageObsrv = new CompositeDisposable();

        public override void Init(BaseConstruction baseConstruction)
        {
            _baseConstruction = baseConstruction;

            // Constructions listed as storages return before any setup and before base.Init.
            if (DataManager.Constructions.Storages.Contains(_baseConstruction.Config))
            {
                return;
            }

            SetupResourceZone(_baseConstruction);

            // A resource zone alone is enough to show the input side, even with no matching pin.
            var hasInPins = _baseConstruction.Config.SourceResourceZone != null
                            || HasPinsInStorage(_baseConstruction.IncomeStorage, _baseConstruction.Config.PinsIn);

            var hasOutPins = HasPinsInStorage(_baseConstruction.OutcomeStorage, _baseConstruction.Config.PinsOut);

            if (!hasInPins && !hasOutPins)
            {
                return;
            }

            _inRootContainer.SetActive(hasInPins);
            _outRootContainer.SetActive(hasOutPins);

            // Each side gets 4 columns when it is alone and 2 when the other side is shown too.
            _inGridLayout.constraintCount = hasOutPins ? 2 : 4;
            _outGridLayout.constraintCount = hasInPins ? 2 : 4;

            SetupElements(_inStuffContainer, _baseConstruction.IncomeStorage, _baseConstruction.Config.PinsIn, _inStuffList);
            SetupElements(_outStuffContainer, _baseConstruction.OutcomeStorage, _baseConstruction.Config.PinsOut, _outStuffList);

            base.Init(_baseConstruction);
        }

        /// <summary>
        /// True when some stored stuff type has a pin of that type and the first such pin is
        /// unlocked; stored types without a pin are ignored.
        /// </summary>
        private bool HasPinsInStorage(ReactiveDictionary<StuffType, int> storage, List<PinConfig> pins)
        {
            return storage.Keys
                .Select(stuff => pins.FirstOrDefault(i => i.StuffType == stuff))
                .Where(pinConfig => pinConfig != null)
                .Where(pinConfig => pinConfig.IsUnlocked)
                .Any();
        }

        private void SetupResourceZone(BaseConstruction baseConstruction)
        {
            _resourceZoneContainer.gameObject.SetActive(baseConstruction.Config.SourceResourceZone != null);
            if (baseConstruction.Config.SourceResourceZone == null)
            {
                return;
            }
            _resourceZoneContainer.Init(baseConstruction);
        }

        private void SetupElements(Transform stuffContainer,
            ReactiveDictionary<StuffType, int> storageDict,
            List<PinConfig> pinConfigs,
            List<UIStuffRow> stuffList)
        {
            stuffContainer.gameObject.SetActive(storageDict.Count > 0);

            var visibleCount = 0;

            stuffList = CollectionInstantiate.Update<UIStuffRow, KeyValuePair<StuffType, int>>(
                stuffContainer,
                storageDict,
                (view, model) =>
                {
                    if (model.Key == DataManager.StuffTypes.Any)
                    {
                        // Given its own stuff type, a reused row keeps none of an earlier one's,
                        // so count updates of that stuff do not find this hidden row.
                        view.Init(model.Key, model.Value);
                        view.gameObject.SetActive(false);
                        return;
                    }

                    // A stuff with no pin of its type borrows the first pin's storage limit and
                    // lock state.
                    var pin = pinConfigs.Find(i => i.StuffType == model.Key) ?? pinConfigs[0];

                    view.Init(model.Key, model.Value, pin.StorageLimit);

                    var isVisible = true;

                    if (!pin.IsUnlocked)
                    {
                        isVisible = false;
                    }

                    // Pillars hide stuffs with a zero count; the subscription below can show them
                    // once their count becomes nonzero.
                    if (_baseConstruction.Config.ConstructionBehaviourGroup == ConstructionBehaviourGroupType.Pillar
                        && model.Value == 0)
                    {
                        isVisible = false;
                    }

                    if (isVisible)
                    {
                        visibleCount++;
                    }

                    // The counter grows only for visible rows, so the 15th visible row and every
                    // later one are hidden; e.g. 16 unlocked stuffs show 14.
                    if (visibleCount > MAX_VISIBLE_STUFFS)
                    {
                        isVisible = false;
                    }

                    view.gameObject.SetActive(isVisible);
                }).ToList();

            if (storageDict.Count <= 0)
            {
                return;
            }

            // ObserveReplace fires only when an existing key gets a new value; keys added or
            // removed later are not picked up here.
            storageDict
                .ObserveReplace()
                .Subscribe(x =>
                {
                    var element = stuffList.Find(i => i.SType == x.Key);
                    if (element == null)
                    {
                        return;
                    }

                    // While more than 14 rows are visible, the whole update is dropped, count
                    // included.
                    if (GetVisibleElementsCount(stuffList) > MAX_VISIBLE_STUFFS)
                    {
                        return;
                    }

                    if (_baseConstruction.Config.ConstructionBehaviourGroup == ConstructionBehaviourGroupType.Pillar)
                    {
                        // A nonzero count shows only a row that setup would show: not the 'any' row,
                        // not one of a locked pin, and none past the row cap.
                        var pin = pinConfigs.Find(i => i.StuffType == x.Key) ?? pinConfigs[0];
                        element.gameObject.SetActive(x.NewValue != 0 && x.Key != DataManager.StuffTypes.Any && pin.IsUnlocked
                            && (element.gameObject.activeSelf || GetVisibleElementsCount(stuffList) < MAX_VISIBLE_STUFFS));
                    }
                    // The count is updated even for a hidden row, so it shows the current value
                    // once made visible.
                    element.UpdateCount(x.NewValue);
                })
                .AddTo(_storageObsrv);
        }

        private int GetVisibleElementsCount(List<UIStuffRow> stuffList)
        {
            return stuffList.Count(i => i.gameObject.activeInHierarchy);
        }

        public override void OnInspectorClose()
        {
            // Clear disposes both sides' subscriptions but keeps the CompositeDisposable usable
            // for the next Init.
            _storageObsrv?.Clear();
            base.OnInspectorClose();
        }
    }
}
