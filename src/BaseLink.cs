/*
 * A connection between two node pins that the player drags out, reconnects or demolishes, and
 * along which a follower carries one transfer at a time from the out pin's node to the in pin's
 * node. Init fetches services and seeds the tile cache. PreActivate picks a common, water or train
 * behaviour and builds the spline geometry, Activate registers the link and subscribes to events,
 * and Dispose removes those handlers. UpdateCollisions turns the spline into samples, a 48-point
 * outline, bounds and a collider, which CheckOverlap tests against nodes, resource zones and the
 * behaviour's own rule; an overlap blocks connecting and transfers. Pointer handlers detach the
 * end nearest the mouse and reattach it through CheckConnect, while ToSaveSchema and ApplySave
 * store and restore the link.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dreamteck.Splines;
using CALLENEX.Audio;
using CALLENEX.Data;
using CALLENEX.Graph;
using CALLENEX.Input;
using CALLENEX.Quests;
using CALLENEX.Research;
using CALLENEX.TilemapDB;
using Newtonsoft.Json;
using TMPro;
using Tokyo;
using Tokyo.Math;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using Math = Tokyo.Math.TokyoMath;
using Random = UnityEngine.Random;

public class BaseLink : BaseGraphEntity, IPointerDownHandler, IDragHandler, IPointerUpHandler, IPointerEnterHandler,
    IPointerExitHandler
{
    #region constant

    /// <summary>
    /// Length passed to each hover TokyoLerp; pointer enter and pointer exit both restart the
    /// animation with it.
    /// </summary>
    private const float HOVER_LINK_TIME = .2f;

    /// <summary>
    /// Фиксированный размер массива для контура прохождения линка
    /// </summary>
    private const int FIXED_SPLINE_PATH_SIZE = 24;

    /// <summary>
    /// Built from the constant below, which C# resolves at compile time whatever the declaration
    /// order; the two-argument Vector3 leaves z at 0, so the efficiency bounds grow by 10 on each
    /// side in x and y only.
    /// </summary>
    private static readonly Vector3 _cachedOverlapEfficiencyCheckBoundsExtend =
        new Vector3(OVERLAP_EFFICIENCY_CHECK_BOUNDS_EXTEND, OVERLAP_EFFICIENCY_CHECK_BOUNDS_EXTEND);

    /// <summary>
    /// Расширение bounds для поиска построек с SplineRadiusStepsRenovation для работы на расстоянии
    /// </summary>
    private const int OVERLAP_EFFICIENCY_CHECK_BOUNDS_EXTEND = 10;

    /// <summary>
    /// Частота пересчёта на хендлере строительства построек с SplineRadiusStepsRenovation
    /// </summary>
    private const int OVERLAP_EFFICIENCY_CHECK_FREQ = 5;

    /// <summary>
    /// Мин длинна линка для обработки OverlapEfficiency на хендлере
    /// </summary>
    private const int OVERLAP_EFFICIENCY_MIN_LINK_LENGTH = 2;

    /// <summary>
    /// Макс длинна линка для обработки OverlapEfficiency на хендлере
    /// </summary>
    private const int OVERLAP_EFFICIENCY_MAX_LINK_LENGTH = 80;

    #endregion

    #region inspector properties

    /// <summary>
    /// Refilled by UpdateCollisions from the spline; UpdateBounds and the resource zone overlap
    /// test read these samples.
    /// </summary>
    public SampleCollection SplineSampleCollection { get; private set; } = new SampleCollection();

    /// <summary>
    /// Контур прохождения линка
    /// </summary>
    private readonly Vector2[] _splinePath = new Vector2[FIXED_SPLINE_PATH_SIZE * 2];
    
    [SerializeField]
    private GraphData _graphData;

    [SerializeField]
    private TilemapDB _tilemapDB;

    [SerializeField]
    private AudioBridge _audioBridge;

    /// <summary>
    /// Link bounds widened by the extend vector; UpdateInRadiusConstructionsEfficiency refreshes
    /// only renovation constructions whose node bounds intersect it.
    /// </summary>
    public Bounds _overlapEfficiencyCheckBounds;

    /// <summary>
    /// Holds no pins before Connect, one while an end is being dragged, and two when connected;
    /// InPin and OutPin search it by pin type and return null when that type is missing.
    /// </summary>
    public List<BasePin> Pins { get; } = new List<BasePin>();

    [NonSerialized]
    public float CachedNodeBoundsMinX;

    [NonSerialized]
    public float CachedNodeBoundsMaxX;

    [NonSerialized]
    public float CachedNodeBoundsMinY;

    [NonSerialized]
    public float CachedNodeBoundsMaxY;

    /// <summary>
    /// Tracks the pin under the pointer; CurrentDragPosition and CheckConnect both read it.
    /// </summary>
    [SerializeField]
    private MouseOverPinData _mouseOverPinData;

    [Space]
    [SerializeField]
    private SplineComputer _computer;

    [SerializeField]
    private PolygonColliderGenerator _colliderGenerator;

    [Header("Cost")]
    [SerializeField]
    private ResourceZoneDataSO _waterResourceZoneConfig;

    [SerializeField]
    private ResearchConfigSO _waterLinkResearchConfig;

    [Header("Researches")]
    [SerializeField]
    private List<ResearchConfigSO> _researchSpeedModifiers = new List<ResearchConfigSO>();

    [HideInInspector]
    public LocationData Location;
    // Кеши овелап ресурсных зон
    public readonly Dictionary<string, List<Vector3Int>> OverlappedTiles = new Dictionary<string, List<Vector3Int>>();
    /// <summary>
    /// Configs of the two constructions, captured when the player grabs a connected link and passed
    /// to the disconnect quest event if the drop lands on no pin; for a link dragged fresh out of a
    /// pin it stays empty.
    /// </summary>
    private readonly List<BaseDataSO> _disconnectedFromPins = new List<BaseDataSO>();
    /// <summary>
    /// Resource zones of the link's location, appended by Activate and cleared by Dispose;
    /// CheckOverlap tests only these.
    /// </summary>
    private readonly List<BaseResourceZone> _availableForCheckResourceZones = new List<BaseResourceZone>();
    // Кеш пересекаемых нод
    private List<BaseNode> _overlappedNodes = new List<BaseNode>();
    /// <summary>
    /// Set only by ApplySave; PreActivate applies its behaviour data and Activate resumes the
    /// follower from its progress.
    /// </summary>
    private LinkSaveSchema _appliedSaveSchema;
    private BaseLinkBehaviour _behaviour;

    #endregion

    #region runtime properties

    [field: SerializeField]
    public LinkView View { get; private set; }
    [field: SerializeField]
    public LinkFollower Follower { get; private set; }
    public Bounds Bounds { get; private set; }
    public LinkBehaviourType BehaviourType { get; private set; }
    public BasePin InPin => Pins.FirstOrDefault(i => i.Config.PinType == PinType.In);
    public BasePin OutPin => Pins.FirstOrDefault(i => i.Config.PinType == PinType.Out);

    /// <summary>
    /// Pin a new link is being dragged out of; Connect clears it, and UpdateLinkVisualStatus hands
    /// it to the behaviour.
    /// </summary>
    private BasePin _spawnedPin;
    public StuffType LinkStuffType { get; private set; }
    public bool IsTransferActive { get; set; }

    /// <summary>
    /// Snaps the dragged end to the hovered pin when there is one, otherwise follows the mouse in
    /// world space.
    /// </summary>
    private Vector3 CurrentDragPosition
    {
        get
        {
            return _mouseOverPinData.Pin != null
                ? _mouseOverPinData.Pin.transform.position
                : InputManager.MouseWorldPosition;
        }
    }

    private bool _isStartDragging;
    public bool IsOverlap { get; private set; }
    private float _linkLength;
    private TokyoLerp _hoverAnimationLerp;
    private ResourceZoneManager _resourceZoneManager;
    private ResearchManager _researchManager;
    private PinType _dragPointType;
    /// <summary>
    /// Countdown for UpdateInRadiusConstructionsEfficiency; a non-forced call that finds it above
    /// zero only decrements it.
    /// </summary>
    private int _forEfficiencyCheckTickLeft;
    /// <summary>
    /// True when both pins accept any stuff; set in Connect and used by OnIncomeStorageChange to
    /// skip the stuff type match.
    /// </summary>
    private bool _isAnyAnyLink;
    private QuestManager _questManager;
    private PlayerStatisticManager _playerStatisticManager;

    #endregion

    public Vector2[] GetSplinePath()
    {
        // Returns the live array, so callers see every later rewrite by UpdateSplinePath: 24
        // points along one side of the spline, then 24 along the other.
        return _splinePath;
    }

    #region designer methods

    /// <summary>
    /// Must run before PreActivate, which may query the research manager, and before Activate,
    /// which reads the resource zone manager.
    /// </summary>
    public void Init()
    {
        Pins.Clear();
        View.InitMeshRenderer();
        _resourceZoneManager = ServiceLocator.Current.Get<ResourceZoneManager>();
        _researchManager = ServiceLocator.Current.Get<ResearchManager>();
        _questManager = ServiceLocator.Current.Get<QuestManager>();
        _playerStatisticManager = ServiceLocator.Current.Get<PlayerStatisticManager>();
        Follower.Init(_researchManager, _researchSpeedModifiers);
        _overlappedNodes.Clear();
        OverlappedTiles.Clear();
        // Seeds an empty tile list under every zone ID so CheckOverlapClear and CutOverlappedTiles
        // can index by ID; Add throws if two zones share an ID.
        foreach (BaseResourceZone baseResourceZone in _resourceZoneManager.ResourceZones)
        {
            OverlappedTiles.Add(baseResourceZone.Config.ID, new List<Vector3Int>());
        }
    }

    /// <summary>
    /// None resolves to the graph's current type, and that result becomes Water once the water link
    /// research is done; an explicit Common argument stays Common. If the graph's current type is
    /// itself None, the switch throws.
    /// </summary>
    public BaseLink PreActivate(LinkBehaviourType linkBehaviourType, bool isFromSave = false)
    {
        BehaviourType = linkBehaviourType;
        if (BehaviourType == LinkBehaviourType.None)
        {
            BehaviourType = _graphData.CurrentLinkBehaviourType;
            if (BehaviourType == LinkBehaviourType.Common)
            {
                BehaviourType = _researchManager.IsResearchComplete(_waterLinkResearchConfig)
                    ? LinkBehaviourType.Water
                    : LinkBehaviourType.Common;
            }
        }

        _behaviour = BehaviourType switch
        {
            LinkBehaviourType.Common => new CommonLinkBehaviour(this, _computer),
            LinkBehaviourType.Water => new WaterLinkBehaviour(this, _computer, _waterResourceZoneConfig.ID),
            LinkBehaviourType.Train => new TrainLinkBehaviour(this, _computer),
            LinkBehaviourType.None => throw new ArgumentOutOfRangeException(),
            _ => throw new ArgumentOutOfRangeException()
        };
        
        // Cost text is shown only when the behaviour reports a cost.
        CostElement cost = _behaviour.GetCost();
        if (cost != null)
            View.SetCostText(cost.Stuff.LocTerm());

        // Default points come first so a saved schema can overwrite them; with isFromSave both
        // ends are then pinned to the out and in pin positions, which needs the pins that
        // ApplySave connected.
        _behaviour.SetupComputerPoints();
        if (_appliedSaveSchema != null)
            _behaviour.ApplySave(_appliedSaveSchema);

        if (isFromSave)
            _behaviour.SetExtremePointsPosition(OutPin.transform.position, InPin.transform.position);

        // Rebuilds samples, outline, bounds and collider from the new points; the hover reset
        // below then rebuilds the collider at normal size.
        UpdateCollisions();
        _linkLength = _computer.CalculateLength();
        Follower.TextAlongSpline.UpdateLength(_linkLength);
        View.SetLinkBehaviour(BehaviourType);
        OnHoverLinkChange(0);
        
        return this;
    }

    /// <summary>
    /// A non-null location replaces Location; otherwise the one set by ApplySave or an earlier call
    /// is used. The plain event handlers added here are the ones Dispose removes.
    /// </summary>
    public void Activate(LocationData location = null)
    {
        if (location != null)
            Location = location;
        
        _graphData.AddLocationEntity(Location, this);

        List<ResourceZoneDataSO> availableResourceZoneConfigs = Location.GetResourceZones();
        // Appends rather than replaces, so the list depends on Dispose clearing it between
        // activations.
        foreach (BaseResourceZone baseResourceZone in _resourceZoneManager.ResourceZones.Where(rz => availableResourceZoneConfigs.Contains(rz.Config)))
        {
            _availableForCheckResourceZones.Add(baseResourceZone);
        }
        
        _researchManager.OnResearchComplete += OnResearchComplete;
        Follower.OnPathDone += OnFollowerPathDone;
        Follower.OnTriggerEnter += OnFollowerTriggerEnter;
        Follower.OnChangePosition += OnFollowerChangePosition;
        _graphData.OnCurrentMissionZoneChanged += OnCurrentMissionZoneChanged;
        
        // Subscribes on the storage of the link's own location; AddTo ties the subscription's
        // lifetime to this object, so Dispose does not remove it.
        DataManager.GraphData.GlobalStuffStorage[Location.ID].ObserveReplace().Subscribe((x) =>
        {
            _behaviour.OnGlobalStuffStorage(x);
        }).AddTo(this);

        // The null-conditional skips the notification while no out pin is attached.
        OutPin?.BaseNode.Construction.OnNodeConnected(this);
        
        // A restored overlap flag, or a behaviour that asks for it, triggers a fresh check that
        // recomputes IsOverlap from the current geometry.
        if (IsOverlap || _behaviour.IsNeedCheckOverlapOnActivate())
        {
            CheckOverlap();
        }

        // A saved transfer resumes: TransferStuff starts the follower first, then SetPercent
        // restores the saved progress.
        if (_appliedSaveSchema != null && _appliedSaveSchema.FollowerProgress > 0)
        {
            TransferStuff(LinkStuffType);
            Follower.SetPercent(_appliedSaveSchema.FollowerProgress);
        }
        else
        {
            UpdateLinkVisualStatus();
        }
    }

    /// <summary>
    /// Also removes the global lock handler that OnPointerDown adds for a drag still in progress,
    /// then unregisters the link from its location.
    /// </summary>
    public override void Dispose()
    {
        _hoverAnimationLerp?.Stop();
        Follower.OnPathDone -= OnFollowerPathDone;
        Follower.OnTriggerEnter -= OnFollowerTriggerEnter;
        Follower.OnChangePosition -= OnFollowerChangePosition;
        _researchManager.OnResearchComplete -= OnResearchComplete;
        _graphData.OnCurrentMissionZoneChanged -= OnCurrentMissionZoneChanged;
        GraphManager.OnGlobalChangesLockChange -= OnGlobalChangesLockChange;
        UnsubscribeOnParentNodeDragComplete();
        // Null entries in the overlap cache are skipped.
        foreach (BaseNode node in _overlappedNodes.Where(node => node != null))
        {
            node.OnMouseDragEvt -= OnOverlappedNodeChangeStatus;
            node.OnMouseUpEvt -= OnOverlappedNodeChangeStatus;
            node.OnNodeDestroyed -= OnOverlappedNodeChangeStatus;
        }

        _graphData.RemoveActivatedEntity(Location, this);
        _availableForCheckResourceZones.Clear();
    }

    protected override void OnDestroy()
    {
        // The behaviour returns the link's cost before Dispose tears down the subscriptions.
        _behaviour.ReturnCost();
        Dispose();
        base.OnDestroy();
    }

    #endregion
    
    #region research managing

    private void OnResearchComplete(ResearchConfigSO config)
    {
        if (_researchSpeedModifiers.Contains(config))
        {
            Follower.UpdateSpeedModifiers();
        }

        // Only common links become water links, as PreActivate does for new ones; train links
        // keep their own behaviour and points.
        if (config == _waterLinkResearchConfig && BehaviourType == LinkBehaviourType.Common)
        {
            // The new behaviour replaces the old one in place; only the cost text is refreshed
            // here.
            BehaviourType = LinkBehaviourType.Water;
            _behaviour = new WaterLinkBehaviour(this, _computer, _waterResourceZoneConfig.ID);
            View.SetCostText(_behaviour.GetCost().Stuff.LocTerm());
        }
    }
    
    # endregion

    # region Dots managing

    public bool IsAnyAnyLink()
    {
        return _isAnyAnyLink;
    }
    private void OnCurrentMissionZoneChanged(LocationData location)
    {
        // The first non-null pin decides: text along the spline updates only when that pin's
        // construction lies in the newly current mission zone, and with no pin nothing changes.
        BasePin pin = Pins.Find(i => i != null);
        if (pin == null) return;
        Follower.TextAlongSpline.EnableUpdate(pin.BaseNode.Construction.Location == location);
    }

    /// <summary>
    /// Removes the mouse-up subscriptions that Connect adds to both nodes; each side is skipped
    /// when its pin is missing.
    /// </summary>
    private void UnsubscribeOnParentNodeDragComplete()
    {
        if (InPin != null)
        {
            InPin.BaseNode.OnMouseUpEvt -= OnParentNodeDragComplete;
        }

        if (OutPin != null)
        {
            OutPin.BaseNode.OnMouseUpEvt -= OnParentNodeDragComplete;
        }
    }

    /// <summary>
    /// Привязка отрисовки нити к пину
    /// </summary>
    /// <param name="pin">Пин, из которого вырастает нить</param>
    public void SetPinnedPointByPin(BasePin pin)
    {
        // The flip through 1 - value maps 0 to 1 and 1 to 0, so with In and Out as those two
        // values the free end takes the type opposite the source pin. For example, dragging out of
        // an Out pin makes the free end In, and the drag sprite flag below is false. The source
        // corner shows whether its pin has room for its own stuff; the free corner always shows
        // true.
        _spawnedPin = pin;
        _dragPointType = (PinType)(1 - (int)pin.Config.PinType);
        _behaviour.SetPointPosition((PinType)(1 - (int)_dragPointType), pin.transform.position); // Привяжем начальную точку к текущему пину
        _behaviour.SetPointPosition(_dragPointType, InputManager.MouseWorldPosition, true);  // На противоположной ставим к указателю мыши.
        View.SetCornerStatus(pin.Config.PinType, pin.HasStorageSpace(pin.Config.StuffType)); // Заполнение сфер.
        PinType pinType = pin.Config.PinType == PinType.In ? PinType.Out : PinType.In;
        View.SetCornerStatus(pinType, true);
        View.SetDragSpritePosition(CurrentDragPosition);
        View.SetDragSpriteActive(true, _dragPointType == PinType.Out);
    }

    /// <summary>
    /// Перемещение точки на противоположной от пина, указателю мыши
    /// </summary>
    public void UpdateDragPointByPin()
    {
        Vector3 pos = CurrentDragPosition;
        _behaviour.SetPointPosition(_dragPointType, pos, true);
        View.SetDragSpritePosition(pos);
    }

    /// <summary>
    /// Перемещение точки, прикрепленной к ноде
    /// </summary>
    public void UpdatePointByNodeDrag(PinType pinType, Vector3 pos)
    {
        _behaviour.SetPointPosition(pinType, pos);
    }

    private void OnParentNodeDragComplete(BaseNode draggedNode)
    {
        _behaviour.OnParentNodeDragComplete(draggedNode);
    }

    private void OnLinkConnected()
    {
        _behaviour.OnLinkConnected();
    }

    /// <summary>
    /// Высчитывает ближайший к указателю мыши пин 
    /// </summary>
    private PinType GetNearestPinType()
    {
        // Nearer the first spline point yields Out and nearer the last yields In, so the first
        // point is treated as the out end; equal distances give In.
        SplinePoint[] points = _computer.GetPoints();
        SplinePoint firstPoint = points[0];
        SplinePoint lastPoint = points[^1];
        float leftToMousedist = Vector2.Distance(InputManager.MouseWorldPosition, firstPoint.position);
        float rightToMouseDist = Vector2.Distance(InputManager.MouseWorldPosition, lastPoint.position);
        return leftToMousedist < rightToMouseDist ? PinType.Out : PinType.In;
    }
    
    #endregion

    #region connection logic

    /// <summary>
    /// Dropping on a suitable pin finalises the link; dropping on a rejected pin or on no pin
    /// destroys it through Demolish.
    /// </summary>
    public void CheckConnect(BasePin spawnPin)
    {
        View.SetDragSpriteActive(false);
        
        if (_mouseOverPinData.Pin != null) // Если мышь над пином в данный момент 
        {
            BasePin pin = _mouseOverPinData.Pin;

            // Пин не инициализирован или не проходит по правилам, или он НЕ противоположного типа, или этот пин уже создан (избегаем дабл вызова из редактора)
            if (pin == null || !IsAvailableConnectionByRules(spawnPin, pin) || pin.Config.PinType != _dragPointType ||
                IsLinkAlmostCreated(spawnPin, pin) ||
                IsOverlap)
            {
                // Besides the rules, the drop is also rejected when a link already joins these two
                // pins or while this link overlaps something.
                Demolish(spawnPin);
            }
            else
            {
                // The end snaps onto the pin before OnLinkConnected and Connect run, so the
                // behaviour sees the final endpoint.
                _behaviour.SetPointPosition(_dragPointType, pin.transform.position, true); // Переназначаем положение конечной точки

                OnLinkConnected(); // Обработка подключения линка
                // The spawn pin's type wins unless it is Any. From an Any pin to a pin of type X
                // the link carries X; from Any to Any it stays Any.
                LinkStuffType = spawnPin.Config.StuffType != DataManager.StuffTypes.Any
                    ? spawnPin.Config.StuffType
                    : pin.Config.StuffType; // Назначаем тип передачи
                Connect(spawnPin, pin); // Коннектим линк к выбранной ноде

                Follower.TextAlongSpline.EnableUpdate(true);

                // Tiles are cut only when the link does not overlap, and CutOverlappedTiles checks
                // that itself.
                CutOverlappedTiles();
                _audioBridge.Play(_audioBridge.SFX_NodeLinkConnected);
                _playerStatisticManager.LinksCreatedInc();
                _behaviour.ConnectQuestEvent(_questManager);
            }
        }
        else
        {
            _behaviour.DisconnectQuestEvent(_questManager, _disconnectedFromPins);
            Demolish(spawnPin);
        }
    }

    /// <summary>
    /// Checks in order: different nodes, not two storages, matching stuff unless either side is
    /// Any, and the behaviour's cost check last. For example, X to Any passes the stuff rule, while
    /// X to Y fails it.
    /// </summary>
    private bool IsAvailableConnectionByRules(BasePin spawnPin, BasePin targetPin)
    {
        StuffType spawnPinStuff = spawnPin.Config.StuffType;
        StuffType targetPinStuff = targetPin.Config.StuffType;

        if (spawnPin.BaseNode == targetPin.BaseNode)
        {
            return false;
        }

        if (DataManager.Constructions.Storages.Contains(spawnPin.BaseNode.Construction.Config) &&
            DataManager.Constructions.Storages.Contains(targetPin.BaseNode.Construction.Config))
        {
            return false;
        }

        // Если и входной и выходной ресурсы не любой тип и какой-то из них не равен то остановим
        if (spawnPinStuff != DataManager.StuffTypes.Any && targetPinStuff != DataManager.StuffTypes.Any &&
            spawnPinStuff != targetPinStuff)
        {
            return false;
        }

        if (!_behaviour.IsEnoughCostToConnect())
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// True when an existing link on either pin has every one of its pins among these two, meaning
    /// the pair is already joined; Union keeps a link listed on both pins only once.
    /// </summary>
    private bool IsLinkAlmostCreated(BasePin bornPin, BasePin targetPin)
    {
        List<BasePin> checkList = new List<BasePin>() { bornPin, targetPin };
        List<BaseLink> precisePinLinks = new List<BaseLink>(bornPin.Links.Union(targetPin.Links));
        return precisePinLinks.Any(link => link.Pins.All(x => checkList.Any(y => y == x)));
    }

    /// <summary>
    /// isInteractive is true for a connection made by dragging: corner statuses are refreshed
    /// only then; ApplySave passes false because storage may not be restored yet.
    /// </summary>
    private void Connect(BasePin spawnPin, BasePin targetPin, bool isInteractive = true)
    {
        // Clearing the spawn pin marks the link as connected for later visual updates. Both pins
        // are added before InPin and OutPin are read, because those properties search Pins by
        // type.
        _spawnedPin = null;
        Pins.Add(spawnPin);
        Pins.Add(targetPin);
        _isAnyAnyLink = InPin.Config.StuffType == DataManager.StuffTypes.Any && OutPin.Config.StuffType == DataManager.StuffTypes.Any;
        targetPin.SetLinkToPin(this, isInteractive);
        spawnPin.SetLinkToPin(this, isInteractive);
        // Each Connect subscribes to both nodes' mouse-up; UnsubscribeOnParentNodeDragComplete is
        // the matching removal, called before an end is detached and in Dispose.
        InPin.BaseNode.OnMouseUpEvt += OnParentNodeDragComplete;
        OutPin.BaseNode.OnMouseUpEvt += OnParentNodeDragComplete;
        if (isInteractive)
        {
            View.SetCornerStatus(PinType.Out, OutPin.HasStorageSpace(LinkStuffType));
            View.SetCornerStatus(PinType.In, InPin.HasStorageSpace(LinkStuffType));
        }
    }

    /// <summary>
    /// Уничтожить спавнед линк
    /// </summary>
    public void Demolish(BasePin spawnPin = null)
    {
        // Without a spawn pin the link is treated as fully connected, so both pins release it.
        // During a drag only the source pin holds it.
        if (spawnPin == null)
        {
            InPin.DisconnectLink(this);
            OutPin.DisconnectLink(this);
        }
        else
        {
            spawnPin.DisconnectLink(this);
        }

        // Unity destroys the object at the end of the frame, so the lines below still run, and
        // OnDestroy, which returns the cost and calls Dispose, comes later.
        Destroy(gameObject);

        _graphData.RemoveActivatedEntity(Location, this);
        // Forced so nearby renovation constructions update at once, bypassing the countdown; the
        // length limits still apply.
        UpdateInRadiusConstructionsEfficiency(isForce: true);
    }

    /// <summary>
    /// Отсоединяет спавнед линк от его ближайшей (к указателю мыши) пин точки  
    /// </summary>
    /// <returns>Пин точка ближайшая к указателю мыши</returns>
    private BasePin DisconnectFromMouseNearestPin()
    {
        // The strict comparison sends ties to OutPin. The returned pin leaves Pins, so the other
        // end remains as the pin AttemptToReconnectLink later reads.
        BasePin pin = MouseToPinDistance(InPin) < MouseToPinDistance(OutPin) ? InPin : OutPin;
        UnsubscribeOnParentNodeDragComplete();
        pin.DisconnectLink(this);
        Pins.Remove(pin);
        return pin;
    }

    private float MouseToPinDistance(BasePin pin)
    {
        return Vector2.Distance(InputManager.MouseWorldPosition, pin.transform.position);
    }

    #endregion

    #region overlap check logic

    /// <summary>
    /// Links shorter than 1 get only the cleared state and return before the visual update.
    /// </summary>
    public void CheckOverlap()
    {
        CheckOverlapClear();
        if (_linkLength < 1f)
        {
            return;
        }
        
        // Uses the outline written by UpdateSplinePath, so UpdateCollisions must have run since
        // the last change of shape.
        bool nodeOverlapped = OverlapHelper.OverlapSplineNodes(Bounds, _splinePath, _graphData.GraphLocationNodes[Location],
            ref _overlappedNodes);
        
        bool resourceZoneOverlap = false;
        foreach (BaseResourceZone baseResourceZone in _availableForCheckResourceZones)
        {
            // Tiles on this zone's layer inside Bounds are tested against the spline samples; a
            // zone with hits has its cache replaced by the new list.
            List<Vector3Int> tiles = _tilemapDB.GetTiles(Bounds, baseResourceZone.SiblingIndex);
            List<Vector3Int> overlappedTiles = new List<Vector3Int>();
            if (!OverlapHelper.OverlapSplineResourceZones(SplineSampleCollection, tiles, ref overlappedTiles))
            {
                continue;
            }
            
            OverlappedTiles[baseResourceZone.Config.ID] = overlappedTiles;
            resourceZoneOverlap = _behaviour.ResourceZoneOverlapBehaviour(baseResourceZone);
            // The first zone the behaviour counts as blocking ends the loop, so zones after it
            // keep the empty lists left by CheckOverlapClear.
            if (resourceZoneOverlap)
            {
                break;
            }
        }

        // The behaviour's own rule is checked even when a node or zone already overlaps.
        bool customOverlap = _behaviour.CheckOverlap();

        IsOverlap = nodeOverlapped || resourceZoneOverlap || customOverlap;
        // Subscribed once IsOverlap is set, so a dragged or destroyed overlapped node rechecks the link.
        CheckOverlapSubscribeNodes();
        UpdateLinkVisualStatus();
    }

    /// <summary>
    /// Unsubscribing before the list is cleared keeps repeated checks from stacking handlers on the
    /// same nodes. Tile lists are emptied in place, so the keys seeded by Init remain.
    /// </summary>
    private void CheckOverlapClear()
    {
        _behaviour.CheckOverlapClear();
        IsOverlap = false;
        foreach (BaseNode overlappedNode in _overlappedNodes)
        {
            overlappedNode.OnMouseDragEvt -= OnOverlappedNodeChangeStatus;
            overlappedNode.OnMouseUpEvt -= OnOverlappedNodeChangeStatus;
            overlappedNode.OnNodeDestroyed -= OnOverlappedNodeChangeStatus;
        }

        _overlappedNodes.Clear();

        foreach ((string _, List<Vector3Int> overlappedTiles) in OverlappedTiles)
        {
            overlappedTiles.Clear();
        }
    }

    /// <summary>
    /// Nodes are watched only while the link overlaps, so a link that does not overlap ignores node
    /// drags.
    /// </summary>
    private void CheckOverlapSubscribeNodes()
    {
        if (!IsOverlap)
        {
            return;
        }

        foreach (BaseNode overlappedNode in _overlappedNodes)
        {
            overlappedNode.OnMouseDragEvt += OnOverlappedNodeChangeStatus;
            overlappedNode.OnMouseUpEvt += OnOverlappedNodeChangeStatus;
            overlappedNode.OnNodeDestroyed += OnOverlappedNodeChangeStatus;
        }
    }

    private void UpdateLinkVisualStatus()
    {
        _behaviour.UpdateLinkVisualStatus(_spawnedPin);
    }

    /// <summary>
    /// Removes cached overlapped tiles from each renovated zone that has hits. The method does
    /// nothing at all while the link overlaps.
    /// </summary>
    public void CutOverlappedTiles()
    {
        if (IsOverlap)
        {
            return;
        }

        foreach (BaseResourceZone baseResourceZone in _resourceZoneManager.ResourceZones.Where(rz => rz.Config.IsRenovated))
        {
            if (OverlappedTiles.ContainsKey(baseResourceZone.Config.ID) &&
                OverlappedTiles[baseResourceZone.Config.ID].Count > 0)
            {
                baseResourceZone.RemoveTiles(OverlappedTiles[baseResourceZone.Config.ID]);
            }
        }
    }

    #endregion

    #region update structure

    /// <summary>
    /// Order matters: the length feeds the clip range, the samples feed the bounds, and the outline
    /// and collider share the same clip range.
    /// </summary>
    public void UpdateCollisions()
    {
        _linkLength = _computer.CalculateLength();
        _computer.GetSamples(SplineSampleCollection);

        Vector2 clipRange = SplineHelper.GetClipRangeByOffset(_linkLength);

        UpdateSplinePath(clipRange);
        UpdateBounds();

        Follower.TextAlongSpline.UpdateLength(_linkLength);

        _colliderGenerator.SetClipRange(clipRange.x, clipRange.y);
        _colliderGenerator.Rebuild();
        
        View.SetClipColorModifiers(clipRange);
    }

    /// <summary>
    /// Entry i holds one side of sample i and entry 24 + i the other, each offset along the forward
    /// direction turned a quarter turn and scaled by the sample size. For example, sample size 1,
    /// collider size 0.4 and offset 0.1 put each side 0.2 + 0.1 = 0.3 from the centre, so the hover
    /// animation's collider size also widens this outline.
    /// </summary>
    private void UpdateSplinePath(Vector2 clipRange)
    {
        int splinePathIndex = 0;
        for (int i = 0; i < FIXED_SPLINE_PATH_SIZE; i++)
        {
            // Spreads the 24 samples over the clip range, the last one on clipRange.y. For a range
            // 0..1 the samples run 0, 1/23, ... 1.
            float pos = Math.Remap(i, 0, FIXED_SPLINE_PATH_SIZE - 1, clipRange.x, clipRange.y);
            SplineSample evaluate = _computer.Evaluate(pos);
            Vector2 dir = new Vector2(-evaluate.forward.y, evaluate.forward.x).normalized * evaluate.size;
            Vector2 offset = dir * (_colliderGenerator.size * 0.5f) + dir * _colliderGenerator.offset;
            Vector2 pnt = new Vector2(evaluate.position.x, evaluate.position.y);
            _splinePath[splinePathIndex] = pnt + offset;
            _splinePath[FIXED_SPLINE_PATH_SIZE + splinePathIndex] = pnt - offset;

            ++splinePathIndex;
        }
    }

    /// <summary>
    /// Bounds come from the spline samples; the efficiency bounds extend them by 10 in x and y, and
    /// the four cached floats copy the same extents.
    /// </summary>
    private void UpdateBounds()
    {
        Bounds = TilemapHelper.CreateBoundsFromPoints(SplineSampleCollection.samples);
        _overlapEfficiencyCheckBounds.SetMinMax(Bounds.min - _cachedOverlapEfficiencyCheckBoundsExtend, Bounds.max + _cachedOverlapEfficiencyCheckBoundsExtend);
        CachedNodeBoundsMinX = Bounds.min.x;
        CachedNodeBoundsMaxX = Bounds.max.x;
        CachedNodeBoundsMinY = Bounds.min.y;
        CachedNodeBoundsMaxY = Bounds.max.y;
    }

   
    /// <summary>
    /// Only links with a length from 2 to 80 refresh nearby renovation constructions. A non-forced
    /// call runs once every six calls: after a run the counter is 5, the next five calls take it
    /// down to 0 and return, and the sixth call runs and resets it.
    /// </summary>
    public void UpdateInRadiusConstructionsEfficiency(bool isForce = false)
    {
        if (_linkLength < OVERLAP_EFFICIENCY_MIN_LINK_LENGTH || _linkLength > OVERLAP_EFFICIENCY_MAX_LINK_LENGTH)
        {
            return;
        }
        
        if (!isForce && _forEfficiencyCheckTickLeft > 0)
        {
            _forEfficiencyCheckTickLeft--;
            return;
        }

        _forEfficiencyCheckTickLeft = OVERLAP_EFFICIENCY_CHECK_FREQ;
        
        List<BaseRenovationResourceZonesConstruction> constructions =
            _graphData.GetConstructionByTypeInLocation<BaseRenovationResourceZonesConstruction>(Location).ToList();
        // Only constructions whose node bounds meet the widened bounds are refreshed, and each one
        // shows its efficiency once.
        foreach (BaseRenovationResourceZonesConstruction construction in constructions.Where(
                     i => _overlapEfficiencyCheckBounds.Intersects(i.BaseNode.NodeBounds)))
        {
            construction.UpdateEfficiency();
            construction.BaseNode.View.OneTimeShowEfficiency();
        }
    }

    #endregion

    #region transfer

    /// <summary>
    /// The visual refresh happens even when the call is ignored because a transfer is already
    /// running. A new transfer records the stuff, reserves a slot in the in pin's storage, labels
    /// the follower and starts it; OnFollowerPathDone or AbortTransfer releases that reservation.
    /// </summary>
    public void TransferStuff(StuffType stuff)
    {
        // Сразу обновляем визуал для линка в момент отправки, чтобы дот отображался правильно
        UpdateLinkVisualStatus();
        
        if (IsTransferActive)
        {
            return;
        }
        LinkStuffType = stuff;
        InPin.ReserveInStorageSlot(stuff);
        Follower.SetTerm(stuff.LocTerm());
        IsTransferActive = true;
        Follower.StartFollower();
        _behaviour.OnFollowerStart();
    }

    #endregion

    #region overlap nodes handlers

    private void OnOverlappedNodeChangeStatus(BaseNode draggedNode)
    {
        CheckOverlap();

        if (_overlappedNodes.Count == 0)
        {
            CutOverlappedTiles();
            OutPin?.BaseNode.Construction.OnLinksAvailabilityChange(this, LinkStuffType);
        }
    }

    #endregion

    #region follower logic

    /// <summary>
    /// Stops the follower and clears the flag before notifying, so the constructions' handlers see
    /// IsTransferActive as false; the in side receives first, then the out side completes.
    /// </summary>
    private void OnFollowerPathDone()
    {
        Follower.AbortFollower();
        IsTransferActive = false;

        InPin.WithdrawReserveInStorageSlot(LinkStuffType);
        
        InPin.BaseNode.Construction.OnTransferReceiving(this, LinkStuffType);
        OutPin.BaseNode.Construction.OnTransferComplete(this, LinkStuffType);
    }

    /// <summary>
    /// Does nothing when idle; otherwise it releases the in pin's reservation and notifies only the
    /// out pin's construction.
    /// </summary>
    public void AbortTransfer()
    {
        if (!IsTransferActive)
            return;

        Follower.AbortFollower();
        IsTransferActive = false;
        
        InPin.WithdrawReserveInStorageSlot(LinkStuffType);

        OutPin.BaseNode.Construction.TransferAbort(LinkStuffType);
    }
    
    private void OnFollowerTriggerEnter(Collider2D col)
    {
        // Collisions are ignored while this follower is not moving.
        if (Follower.Follow == false) return;

        OnFollowerTriggerEnterAnotherFollowerHandle(col);
    }

    private void OnFollowerTriggerEnterAnotherFollowerHandle(Collider2D col)
    {
        SplineFollower splineFollower = col.gameObject.GetComponent<SplineFollower>();
        if (splineFollower == null) return;

        // Compares how far the other follower sits from this spline with how far this follower
        // sits from the other spline; when ours is farther, this follower gets a delayed continue.
        // For example, with 0.2 and 0.5, 0.5 > 0.2, so the coroutine starts.
        var splineFollowerPosition = splineFollower.transform.position;
        float splineFollowerOffset = Vector2.Distance(splineFollowerPosition, _computer.Project(splineFollowerPosition).position);
        var followerPosition = Follower.Position;
        if (Vector2.Distance(followerPosition, splineFollower.spline.Project(followerPosition).position) > splineFollowerOffset)
            StartCoroutine(Follower.DelayedContinueFollower());
    }

    private void OnFollowerChangePosition(Vector3 followerPosition)
    {
        _behaviour.OnFollowerChangePosition(followerPosition);
    }

    #endregion

    #region hover effects

    /// <summary>
    /// Each enter replaces any running animation with one that drives progress from normal to hover
    /// size.
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData)
    {
        _hoverAnimationLerp?.Stop();
        _hoverAnimationLerp = new TokyoLerp(HOVER_LINK_TIME);
        _hoverAnimationLerp.OnLerpUpdate += lrp => OnHoverLinkChange(lrp.Progress);
    }

    /// <summary>
    /// Exit uses the same length but feeds 1 - progress, moving from hover size back to normal.
    /// </summary>
    public void OnPointerExit(PointerEventData eventData)
    {
        _hoverAnimationLerp?.Stop();
        _hoverAnimationLerp = new TokyoLerp(HOVER_LINK_TIME);
        _hoverAnimationLerp.OnLerpUpdate += lrp => OnHoverLinkChange(1 - lrp.Progress);
    }

    /// <summary>
    /// The collider is rebuilt immediately at the interpolated size.
    /// </summary>
    private void OnHoverLinkChange(float progress)
    {
        View.SetRendererSize(Mathf.Lerp(_behaviour.NormalLinkSize, _behaviour.HoverLinkSize, progress));
        _colliderGenerator.size = Mathf.Lerp(_behaviour.NormalLinkColliderSize, _behaviour.HoverLinkColliderSize,
            progress);
        _colliderGenerator.RebuildImmediate();
    }

    #endregion

    #region pointer events

    /// <summary>
    /// Grabbing a connected link captures both construction configs for the quest event, aborts any
    /// transfer, detaches the end nearest the mouse and takes the dragged end type from the nearer
    /// spline end. A lock arriving during the drag triggers reconnection through
    /// OnGlobalChangesLockChange.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        if (GraphManager.IsGlobalChangesLock || eventData.button != PointerEventData.InputButton.Left)
        {
            return;
        }

        _isStartDragging = true;

        _disconnectedFromPins.Clear();

        _disconnectedFromPins.Add(InPin.BaseNode.Construction.Config);
        _disconnectedFromPins.Add(OutPin.BaseNode.Construction.Config);

        AbortTransfer();
        DisconnectFromMouseNearestPin();
        _dragPointType = GetNearestPinType();
        GraphManager.OnGlobalChangesLockChange += OnGlobalChangesLockChange;
    }


    /// <summary>
    /// Moves the end only while a drag that started here is in progress; the sprite direction
    /// follows the dragged end type.
    /// </summary>
    public void OnDrag(PointerEventData eventData)
    {
        if (GraphManager.IsGlobalChangesLock || eventData.button != PointerEventData.InputButton.Left || !_isStartDragging)
        {
            return;
        }

        Vector3 pos = CurrentDragPosition;
        _behaviour.SetPointPosition(_dragPointType, pos, true);
        View.SetDragSpriteActive(true, _dragPointType == PinType.Out);
        View.SetDragSpritePosition(pos);
    }

    /// <summary>
    /// Every release after a started drag removes the lock handler, before the lock and button
    /// checks that can skip reconnection.
    /// </summary>
    public void OnPointerUp(PointerEventData eventData)
    {
        if (!_isStartDragging)
        {
            return;
        }

        _isStartDragging = false;
        
        View.SetDragSpriteActive(false);

        GraphManager.OnGlobalChangesLockChange -= OnGlobalChangesLockChange;
        
        if (GraphManager.IsGlobalChangesLock || eventData.button != PointerEventData.InputButton.Left)
        {
            return;
        }

        AttemptToReconnectLink();
    }
    
    /// <summary>
    /// Detaches the remaining pin too and reruns CheckConnect from it, so the release is handled
    /// like a fresh drag from that pin that either connects or demolishes. After a demolish Pins is
    /// empty, and the null-conditional skips the notification.
    /// </summary>
    private void AttemptToReconnectLink()
    {
        BasePin pin = Pins[0];
        pin.DisconnectLink(this);
        Pins.Clear();
        CheckConnect(pin);
        OutPin?.BaseNode.Construction.OnLinksAvailabilityChange(this, LinkStuffType);
    }

    private void OnGlobalChangesLockChange(bool isLocked)
    {
        // Unsubscribes first so the handler fires only once per drag.
        GraphManager.OnGlobalChangesLockChange -= OnGlobalChangesLockChange;
        AttemptToReconnectLink();
    }
    
    #endregion
    
    #region IO

    /// <summary>
    /// Full readiness: IsReady, room in the in pin's storage and a stuff type match;
    /// IsReadyToPillarTransfer below omits only the type match.
    /// </summary>
    public bool IsReadyToTransfer(StuffType stuff)
    {
        if (InPin == null || OutPin == null)
        {
            return false; // Линк еще не инициализировался
        }

        return IsReady() && HasInNodeStorageSpace(stuff) && IsCorrectInStorageType(stuff);
    }

    public bool IsReadyToPillarTransfer(StuffType stuff)
    {
        if (InPin == null || OutPin == null)
        {
            return false; // Линк еще не инициализировался
        }
        return IsReady() && HasInNodeStorageSpace(stuff);
    }

    public bool IsReady()
    {
        if (InPin == null || OutPin == null)
        {
            return false; // Линк еще не инициализировался
        }

        // A busy, dragged or overlapping link is never ready, and the behaviour can add its own
        // condition.
        return
            !IsTransferActive && // Передача не активна
            !IsAnyConnectedNodeDragged() &&  // Не заняты ноды к которым привязан линк 
            !IsOverlap && _behaviour.IsReadyToTransfer(); // Доп. условия для конкретной реализации
    }

    /// <summary>
    /// Accepted when both pins are Any, when both equal the stuff, or when one equals it and the
    /// other is Any. For example, In Any with Out X accepts X but not Y.
    /// </summary>
    private bool IsCorrectInStorageType(StuffType stuff)
    {
        return
            InPin.Config.StuffType == DataManager.StuffTypes.Any && OutPin.Config.StuffType == DataManager.StuffTypes.Any ||
            InPin.Config.StuffType == stuff && OutPin.Config.StuffType == stuff ||
            InPin.Config.StuffType == stuff && OutPin.Config.StuffType == DataManager.StuffTypes.Any ||
            OutPin.Config.StuffType == stuff && InPin.Config.StuffType == DataManager.StuffTypes.Any;
    }

    private bool HasInNodeStorageSpace(StuffType stuff)
    {
        return InPin.HasStorageSpace(stuff);
    }

    private bool IsAnyConnectedNodeDragged()
    {
        if (InPin.BaseNode.IsNodeDragged)
        {
            return true;
        }

        if (OutPin.BaseNode.IsNodeDragged)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Any-to-any links skip the type match. When the link is not ready, the method returns before
    /// it touches the in corner or notifies the out pin.
    /// </summary>
    public void OnIncomeStorageChange()
    {
        if ((_isAnyAnyLink && !IsReadyToPillarTransfer(LinkStuffType)) || (!_isAnyAnyLink && !IsReadyToTransfer(LinkStuffType)))
        {
            return;
        }

        View.SetCornerStatus(PinType.In, InPin.HasStorageSpace(LinkStuffType));
            
        // The out pin hears about the in side's storage change only after the readiness check has
        // passed.
        OutPin?.RemoteStorageChange(this, LinkStuffType);
    }

    public void OnOutcomeStorageChange()
    {
        View.SetCornerStatus(PinType.Out, OutPin.HasStorageSpace(LinkStuffType));
    }

    /// <summary>
    /// Returns null for a link without both pins. Progress is stored only while a transfer runs,
    /// and the behaviour may extend or replace the schema.
    /// </summary>
    public LinkSaveSchema ToSaveSchema()
    {
        if (InPin == null || OutPin == null)
        {
            return null;
        }

        LinkSaveSchema linkSaveSchema = new LinkSaveSchema
        {
            ID = ID,
            BehaviourType = BehaviourType,
            InNodeID = InPin.BaseNode.ID,
            OutNodeID = OutPin.BaseNode.ID,
            StuffTypeID = LinkStuffType.ID,
            FollowerProgress = IsTransferActive ? Follower.GetPercent() : 0,
            IsOverlap = IsOverlap,
        };

        linkSaveSchema = _behaviour.ToSaveSchema(linkSaveSchema);

        return linkSaveSchema;
    }

    /// <summary>
    /// Restores identity, stuff type, overlap flag and pins before PreActivate and Activate read
    /// the stored schema; the location comes from the in pin's construction. Connect runs
    /// non-interactively with the out pin as spawn pin, so Pins holds out, then in.
    /// </summary>
    public void ApplySave(LinkSaveSchema linkSaveSchema, BasePin inPin, BasePin outPin)
    {
        _appliedSaveSchema = linkSaveSchema;

        ID = linkSaveSchema.ID;
        gameObject.name = ID;
        
        LinkStuffType = DataManager.GetConfig<StuffType>(linkSaveSchema.StuffTypeID);
        IsOverlap = linkSaveSchema.IsOverlap;

        Location = inPin.BaseNode.Construction.Location;

        Connect(outPin, inPin, false);
    }

    #endregion
}
