/*
 * Turns a node's connection point into an interactive pin. Init lays out the title, records the
 * model's resting scale, subscribes to its quest unlock and sets up one reservation counter per
 * stuff type. Pointer handlers spawn a link on press, drag its loose end, and finish it on release
 * or when the global lock flag changes. Links is the pin's list of attached links; after a
 * one-frame delay, each add is forwarded to BaseNode.OnNodeConnected. Capacity checks combine the
 * construction's storage counts with the local reservations, or go to the global storage for
 * storage constructions, and the result sets the title and model colours.
 */
using System.Collections;
using System.Linq;
using I2.Loc;
using CALLENEX.Audio;
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;
using CALLENEX.Data;
using Tokyo;
using UniRx;

public class BasePin : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler, IPointerEnterHandler,
    IPointerExitHandler
{
    /// <summary>
    /// Link created by the current press. It stays non-null until OnLinkingEnd hands it to
    /// CheckConnect, so drag and release do nothing when no press started a link.
    /// </summary>
    private BaseLink _spawnedBaseLink;

    [SerializeField] private AudioBridge _audioBridge;
    [SerializeField] private MouseOverPinData _mouseOverPinData;

    [Header("PinTitle")]
    [SerializeField] private SpriteRenderer _pinModel;
    [SerializeField] private RectTransform _pinTitleTransform;
    [SerializeField] private TextMeshPro _pinTitleTMP;
    [SerializeField] private Localize _pinTitleLocalized;
    
    [Space]
    [SerializeField] private TMP_FontAsset _positiveFont;
    [SerializeField] private TMP_FontAsset _negativeFont;
    
    private float _defaultPinModelSize;
    private TokyoLerp _scaleAnimation;
    private bool _isTermSetup;

    public PinConfig Config { get; private set; }
    public BaseNode BaseNode { get; private set; }

    public ReactiveCollection<BaseLink> Links { get; private set; } = new ReactiveCollection<BaseLink>();

    /// <summary>
    /// Must run before any pointer or storage call, because every later method reads BaseNode and
    /// Config. It fills _reservedInStorageSlot; HasStorageSpace and the reserve methods index that
    /// dictionary, so a stuff type added nowhere here throws on lookup.
    /// </summary>
    public void Init(BaseNode baseNode, PinConfig pinConfig)
    {
        BaseNode = baseNode;
        Config = pinConfig;

        // Out pins mirror the title. The pivot moves to the right edge, the x offset is negated,
        // and the text is right-aligned so it grows away from the pin.
        if (pinConfig.PinType == PinType.Out)
        {
            _pinTitleTransform.pivot = new Vector2(1f, 0.5f);
            _pinTitleTransform.localPosition =
                new Vector2(-_pinTitleTransform.anchoredPosition.x, _pinTitleTransform.anchoredPosition.y);

            _pinTitleTMP.alignment = TextAlignmentOptions.Right;
        }

        var pinSize = _pinTitleTMP.rectTransform.sizeDelta;
        // The title is one unit narrower than the node. With a node width of 4, the text box is 3
        // wide.
        pinSize.x = baseNode.Construction.Config.NodeSize.x - 1;

        _pinTitleTMP.rectTransform.sizeDelta = pinSize;
        _pinTitleTransform.gameObject.SetActive(true); // set active always for get size

        // Resting scale, read from x only; OnPointerExit animates back to it on all three axes.
        _defaultPinModelSize = _pinModel.transform.localScale.x;

        // ObserveAdd only reports adds made after subscribing, so links attached before the end of
        // this frame never reach OnNodeConnected.
        StartCoroutine(DelayedLinksSubscribe());

        if (!Config.IsUnlocked)
        {
            Config.UnlockByQuest.OnQuestComplete += UnlockByQuest;
        }

        if (baseNode.Construction.Config.IsHidePinTitles)
        {
            _pinTitleTMP.gameObject.SetActive(false);
        }

        // A pillar construction gets a counter for every income storage key, not just the pin's
        // own stuff type.
        if (BaseNode.Construction.Config.ConstructionBehaviourGroup == ConstructionBehaviourGroupType.Pillar)
        {
            foreach (StuffType stuffType in BaseNode.Construction.IncomeStorage.Keys)
            {
                _reservedInStorageSlot.Add(stuffType, 0);
            }

            return;
        }
        
        _reservedInStorageSlot.Add(pinConfig.StuffType, 0);
    }

    private readonly System.Collections.Generic.Dictionary<StuffType, int> _reservedInStorageSlot =
        new System.Collections.Generic.Dictionary<StuffType, int>();

    /// <summary>
    /// Idempotent. The localization term is assigned and the component enabled only on the first
    /// call.
    /// </summary>
    public void SetupTerm()
    {
        if (_isTermSetup)
        {
            return;
        }

        _pinTitleLocalized.Term = Config.StuffType.LocTerm();
        _pinTitleLocalized.enabled = true;

        _isTermSetup = true;
    }

    private void OnDestroy()
    {
        _reservedInStorageSlot?.Clear();
        _scaleAnimation?.Stop();

        // Removing a handler that was never added leaves the event unchanged, so this is harmless
        // when no drag was in progress.
        GraphManager.OnGlobalChangesLockChange -= OnGlobalChangesLockChange;

        if (Config.UnlockByQuest == null)
        {
            return;
        }

        Config.UnlockByQuest.OnQuestComplete -= UnlockByQuest;
    }

    private void UnlockByQuest(CALLENEX.Quests.QuestDataSO quest)
    {
        // Unsubscribes before showing the pin, so a later completion of the same quest does not
        // show it again.
        Config.UnlockByQuest.OnQuestComplete -= UnlockByQuest;
        BaseNode.NodeState.ShowPin(this);
    }

    private IEnumerator DelayedLinksSubscribe()
    {
        yield return new WaitForEndOfFrame();

        Links.ObserveAdd()
            .Subscribe(link => BaseNode.OnNodeConnected(link.Value))
            .AddTo(this);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (BaseNode.IsMoveLocked || eventData.button != PointerEventData.InputButton.Left)
        {
            return;
        }

        // The new link is pinned at this pin, and the lock-change subscription makes any global
        // lock change close the drag through OnLinkingEnd.
        _spawnedBaseLink = MBSingleton<GraphManager>.Instance()
            .SpawnLink()
            .PreActivate(CALLENEX.Graph.LinkBehaviourType.None, false);

        _spawnedBaseLink.Activate(BaseNode.Construction.Location); // Activate + Location Dependent Code
        _spawnedBaseLink.SetPinnedPointByPin(this);

        GraphManager.OnGlobalChangesLockChange += OnGlobalChangesLockChange;

        _audioBridge.Play(_audioBridge.SFX_NodeLinkSpawn);
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (BaseNode.IsMoveLocked || eventData.button != PointerEventData.InputButton.Left)
        {
            return;
        }

        if (_spawnedBaseLink != null)
        {
            _spawnedBaseLink.UpdateDragPointByPin();
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (BaseNode.IsMoveLocked || eventData.button != PointerEventData.InputButton.Left)
        {
            return;
        }

        OnLinkingEnd();
    }

    private void OnGlobalChangesLockChange(bool isLocked)
    {
        OnLinkingEnd();
    }

    private void OnLinkingEnd()
    {
        // Unsubscribes first so the next press starts clean. Clearing the field after CheckConnect
        // makes repeated releases or lock changes no-ops.
        GraphManager.OnGlobalChangesLockChange -= OnGlobalChangesLockChange;

        if (_spawnedBaseLink == null)
        {
            return;
        }

        _spawnedBaseLink.CheckConnect(this);
        _spawnedBaseLink = null;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // The hovered pin is recorded even while the node is move-locked; only the scale feedback
        // is suppressed.
        _mouseOverPinData.SetHoveredPin(this);

        if (BaseNode.IsMoveLocked)
        {
            return;
        }

        ScaleAnimation(1);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        _mouseOverPinData.SetHoveredPin(null);

        if (BaseNode.IsMoveLocked)
        {
            return;
        }

        ScaleAnimation(_defaultPinModelSize);
    }

    private void ScaleAnimation(float targetScaleSize)
    {
        // Starts from the current scale rather than the resting one, so an interrupted grow or
        // shrink continues smoothly from where it stopped.
        var startSize = _pinModel.transform.localScale;
        var targetSize = new Vector3(targetScaleSize, targetScaleSize, targetScaleSize);

        _scaleAnimation?.Stop();
        _scaleAnimation = new TokyoLerp(0.2f);
        _scaleAnimation.OnLerpUpdate += lrp =>
        {
            _pinModel.transform.localScale = Vector3.Lerp(startSize, targetSize, lrp.Progress);
        };
    }

    public void SetLinkToPin(BaseLink link, bool isUpdateResourceZoneInRadius = true)
    {
        // Once DelayedLinksSubscribe has run, this add also triggers BaseNode.OnNodeConnected.
        Links.Add(link);

        if (!isUpdateResourceZoneInRadius)
        {
            return;
        }

        if (BaseNode.Construction is BaseResourceZonesConstruction resourceZoneConstruction)
        {
            resourceZoneConstruction.UpdateResourceZoneInRadius();
        }
    }

    public void DisconnectLink(BaseLink link)
    {
        Links.Remove(link);

        _audioBridge.Play(_audioBridge.SFX_NodeLinkDestroy);
    }

    public void Demolish()
    {
        // Iterates over a snapshot, so the loop stays valid if demolishing a link removes it from
        // Links.
        foreach (var link in Links.ToList())
        {
            link.Demolish();
        }

        Destroy(gameObject);
    }

    public void UpdateLinksSpline()
    {
        foreach (var link in Links)
        {
            link.UpdatePointByNodeDrag(Config.PinType, transform.position);
        }
    }

    public void UpdateLinkCheckOverlap()
    {
        foreach (BaseLink link in Links)
        {
            link.CheckOverlap();
        }
    }

    /// <summary>
    /// Stuff type Any always fits. Storage constructions ask the global storage at their location.
    /// Otherwise an Out pin checks its outcome count, and an In pin counts reservations as
    /// occupied. For example, with a limit of 5, income of 3 and 2 reserved, 5 &lt; 5 is false, so
    /// the pin reports no space.
    /// </summary>
    public bool HasStorageSpace(StuffType stuff)
    {
        if (stuff == DataManager.StuffTypes.Any)
        {
            return true;
        }
        
        if (DataManager.Constructions.Storages.Contains(BaseNode.Construction.Config))
        {
            return
                DataManager.GraphData.HasGlobalStuffStorageSpace(
                    BaseNode.Construction.Location, 
                    stuff);
        }
        
        return Config.PinType switch
        {
            PinType.Out => BaseNode.Construction.OutcomeStorage[stuff] < Config.StorageLimit,
            PinType.In => BaseNode.Construction.IncomeStorage[stuff] + _reservedInStorageSlot[stuff] < Config.StorageLimit,
            _ => false
        };
    }

    /// <summary>
    /// Must be paired with WithdrawReserveInStorageSlot for the same stuff type. The local counter
    /// is decremented without a floor, so an unpaired withdraw drives it negative.
    /// </summary>
    public void ReserveInStorageSlot(StuffType stuffType)
    {
        if (!DataManager.Constructions.Storages.Contains(BaseNode.Construction.Config))
        {
            _reservedInStorageSlot[stuffType]++;
            return;
        }
        
        DataManager.GraphData.ReservedGlobalStuffStorageSlot(
            BaseNode.Construction.Location, 
            stuffType);
    }

    public void WithdrawReserveInStorageSlot(StuffType stuffType)
    {
        if (!DataManager.Constructions.Storages.Contains(BaseNode.Construction.Config))
        {
            _reservedInStorageSlot[stuffType]--;
            return;
        }
        
        DataManager.GraphData.WithdrawReserveGlobalStuffStorageSlot(
            BaseNode.Construction.Location, 
            stuffType);
    }

    public void OnIncomeStorageChange(StuffType stuffType)
    {
        // Recolours the pin before notifying links, so the title state is already updated when the
        // links react.
        SetPinStatus(HasStorageSpace(stuffType));

        foreach (BaseLink link in Links)
        {
            link.OnIncomeStorageChange();
        }
    }

    public void OnOutcomeStorageChange(StuffType stuffType)
    {
        SetPinStatus(HasStorageSpace(stuffType));
        
        foreach (BaseLink link in Links)
        {
            link.OnOutcomeStorageChange();
        }
    }

    public void RemoteStorageChange(BaseLink link, StuffType stuff)
    {
        BaseNode.Construction.OnRemoteStorageChange(link, stuff);
    }

    /// <summary>
    /// The font, title colour and model colour all switch together between the positive and
    /// negative variants.
    /// </summary>
    private void SetPinStatus(bool hasStorageSpace)
    {
        Color statusColor = hasStorageSpace ? ColorHelper.PositiveNodeColor : ColorHelper.NegativeNodeColor;

        _pinTitleTMP.font = hasStorageSpace ? _positiveFont : _negativeFont;
        _pinTitleTMP.color = statusColor;
        _pinModel.color = statusColor;
    }
}
