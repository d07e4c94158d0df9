/*
 * Turns a graph node into something the player can drag on a snapped grid. Each real move rebuilds
 * the bounds and collider, redraws pin link splines and rechecks overlap with other nodes, links
 * and unrenovated resource zones. It also refreshes the efficiency of nearby renovation
 * constructions, at a throttled rate. SetBaseConstruction must run before any bounds or overlap
 * work, because it supplies Config, Construction and the resource zone manager. On release, an
 * overlapping node animates back to its drag start under a global change lock; otherwise tiles are
 * cut and move objectives are checked, and a release without movement opens the inspector instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALLENEX.Audio;
using CALLENEX.Graph;
using CALLENEX.Data;
using CALLENEX.Input;
using CALLENEX.Quests;
using CALLENEX.TilemapDB;
using TMPro;
using Tokyo;
using Tokyo.Math;
using UnityEngine;
using UnityEngine.EventSystems;

public class BaseNode : BaseGraphEntity, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
    [SerializeField] private GraphData _graphData;
    [SerializeField] private TilemapDB _tilemapDB;
    [SerializeField] private AudioBridge _audioBridge;
    [Space]
    [SerializeField] private BoxCollider2D _collider;
    [SerializeField] private NodeState _nodeState;
    [SerializeField] private NodeView _view;

    public TilemapDB TilemapDB => _tilemapDB;
    public NodeView View => _view;
    public NodeState NodeState => _nodeState;

    public Bounds NodeBounds { get; private set; }

    public Vector2 Center => NodeBounds.center;

    public Rect NodeRect => new Rect(NodeBounds.min, NodeBounds.size);
    public List<BasePin> PinsList => _pinsList;
    public BaseConstruction Construction { get; private set; }
    
    /// <summary>
    /// Dragging is refused unless the node state is Work, no global change lock is held and no
    /// return animation is running; OnPointerUp also honours this before ending a drag.
    /// </summary>
    public bool IsMoveLocked
    {
        get { return _nodeState.State != NodeGeneratorStateType.Work || GraphManager.IsGlobalChangesLock
                                                                    || _isBackToLastEmptyPositionActive; }
    }

    public bool IsWorkState => _nodeState.State == NodeGeneratorStateType.Work;

    public Action<BaseNode> OnMouseDownEvt;
    public Action<BaseNode> OnMouseDragEvt;
    public Action<BaseNode> OnMouseUpEvt;
    public Action<BaseNode> OnNodeChangePos;
    public Action<BaseNode> OnBackToLastEmptyPositionComplete;
    public Action<BaseNode> OnNodeDestroyed;
    
    /// <summary>
    /// World units added on every side of the node bounds to form the area in which renovation
    /// constructions get their efficiency refreshed.
    /// </summary>
    private const int OVERLAP_EFFICIENCY_CHECK_BOUNDS_EXTEND = 6;
    private static readonly Vector3 _cachedOverlapEfficiencyCheckBoundsExtend = new Vector3(OVERLAP_EFFICIENCY_CHECK_BOUNDS_EXTEND, OVERLAP_EFFICIENCY_CHECK_BOUNDS_EXTEND);
    public Bounds _overlapEfficiencyCheckBounds;
    

    /// <summary>
    /// Copies of the NodeBounds extents kept as plain fields, refreshed on every UpdateNodeBounds
    /// call.
    /// </summary>
    [NonSerialized] public float CachedNodeBoundsMinX;
    [NonSerialized] public float CachedNodeBoundsMaxX;
    [NonSerialized] public float CachedNodeBoundsMinY;
    [NonSerialized] public float CachedNodeBoundsMaxY;

    [SerializeField] private List<BasePin> _pinsList;

    [Header("Radius")] 
    [SerializeField] private InfluenceDiameterController _radiusShape;
    
    /// <summary>
    /// Gap between the pointer and the node captured at pointer down, so the node keeps its grab
    /// point while moving; it is reset to zero when a drag ends.
    /// </summary>
    private Vector3 _mouseOffset;
    private bool _isBackToLastEmptyPositionActive;

    private TokyoLerp _backToLastEmptyPositionLerp;
    private IEnumerable<NodeObjective> _overlappedObjectives;
    /// <summary>
    /// Position at pointer down; an overlapping release animates the node back here.
    /// </summary>
    private Vector2 _startDragPosition;
    private ConstructionData Config;

    public InfluenceDiameterController RadiusShape => _radiusShape;
    public bool IsNodeDragged { get; private set; }
    public bool IsOverlap { get; private set; }

    /// <summary>
    /// Must come before any move or check, since UpdateNodeBounds reads Config size and center, and
    /// overlap uses Construction.Location and the resource zone manager fetched here.
    /// </summary>
    public void SetBaseConstruction(ConstructionData config, BaseConstruction baseConstruction)
    {
        _resourceZoneManager = ServiceLocator.Current.Get<ResourceZoneManager>();
        Config = config;
        Construction = baseConstruction;
        UpdateNodeBounds();
    }

    /// <summary>
    /// Overlap runs first because CheckObjectiveFullOverlap iterates the objectives that
    /// CheckOverlap collects.
    /// </summary>
    public void OnNodeConstructionComplete()
    {
        CheckOverlap();
        
        CheckObjectiveFullOverlap();
    }

    /// <summary>
    /// The pin is initialised with this node and its config before being listed, so every listed
    /// pin already knows its owner.
    /// </summary>
    public void AddPin(BasePin pin, PinConfig pinConfig)
    {
        pin.Init(this, pinConfig);
        _pinsList.Add(pin);
    }

    #region Destroy
    
    /// <summary>
    /// Both Demolish and OnDestroy reach this, so the unsubscribe can repeat, which a C# event
    /// tolerates.
    /// </summary>
    public override void Dispose()
    {
        _backToLastEmptyPositionLerp?.Stop();
        
        GraphManager.OnGlobalChangesLockChange -= OnGlobalChangesLockChange;
    }

    /// <summary>
    /// Pins are demolished and listeners told before Destroy, which Unity defers to the end of the
    /// frame, so the forced efficiency refresh afterwards still uses this node's last bounds and
    /// ignores the throttle counter.
    /// </summary>
    public void Demolish()
    {
        Dispose();

        foreach (BasePin pin in _pinsList)
        {
            pin.Demolish();
        }
        
        OnNodeDestroyed?.Invoke(this);
        
        Destroy(gameObject);
        UpdateInRadiusConstructionsEfficiency(isForce: true);
    }

    /// <summary>
    /// Disposes before the base removes the entity from graph data.
    /// </summary>
    protected override void OnDestroy()
    {
        Dispose();
        
        base.OnDestroy();
    }
    
    

    #endregion
    
    /// <summary>
    /// Only a left press on a non-gameplay node that is not move-locked starts a drag.
    /// IsNodeDragged is cleared so a release without movement counts as a click, and the
    /// lock-change subscription lets a lock raised mid-drag end the drag.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        if (IsMoveLocked
            || Config.IsGameplayNode
            || eventData.button != PointerEventData.InputButton.Left)
        {
            return;
        }

        IsNodeDragged = false;
        // Example: node at (10,5) and pointer at (11,4) give an offset of (-1,1), so the node
        // stays that far from the pointer while moving.
        var offset = transform.position - InputManager.MouseWorldPosition;
        SetDragMouseOffset(offset);
        SetSortingLayer(true);
        View.SetShadow(true);

        _startDragPosition = transform.position;
        
        _audioBridge.Play(_audioBridge.SFX_NodeMouseDown);
        GraphManager.OnGlobalChangesLockChange += OnGlobalChangesLockChange;
        
        OnMouseDownEvt?.Invoke(this);
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (IsMoveLocked
            || Config.IsGameplayNode
            || eventData.button != PointerEventData.InputButton.Left)
        {
            return;
        }
        var newPos = GraphManager.SnapPosition(InputManager.MouseWorldPosition + _mouseOffset);

        // IsNodeDragged becomes true only when snapping actually moves the node, which is what
        // separates a drag from a click on release.
        if (UpdateNodePosition(newPos))
        {
            IsNodeDragged = true;
            View.SetWorkOverlapState(IsOverlap);
        }

        OnMouseDragEvt?.Invoke(this);
    }

    public void SetDragMouseOffset(Vector3 offset)
    {
        _mouseOffset = offset;
    }

    /// <summary>
    /// Same snapped move as OnDrag but without its lock and button checks; returns whether the node
    /// moved.
    /// </summary>
    public bool UpdateNodePositionByMouse()
    {
        var newPos = GraphManager.SnapPosition(InputManager.MouseWorldPosition + _mouseOffset);

        return UpdateNodePosition(newPos);
    }
    
    /// <summary>
    /// Approximate equality means a snapped position equal to the current one does nothing.
    /// Otherwise bounds are rebuilt first, because overlap and the efficiency area derive from
    /// them; assigning the Vector2 also sets z to 0.
    /// </summary>
    private bool UpdateNodePosition(Vector2 pos)
    {
        if (!Mathf.Approximately(pos.x, transform.position.x) 
            || !Mathf.Approximately(pos.y, transform.position.y))
        {
            transform.position = pos;
            UpdateNodeBounds();
            UpdateLinksSpline();
            CheckOverlap();
            UpdateInRadiusConstructionsEfficiency(isForce: false);
            
            OnNodeChangePos?.Invoke(this);

            return true;
        }

        return false;
    }

    /// <summary>
    /// Center is the transform position plus Config.Center, size is Config.NodeSize; position
    /// (10,5), center (0.5,0.5) and size (2,2) give min (9.5,4.5) and max (11.5,6.5). The collider
    /// gets the same local size and offset.
    /// </summary>
    private void UpdateNodeBounds()
    {
        var bounds = new Bounds();

        var cashedPos = transform.position;
        var cashedCenter = Config.Center;
        bounds.size = Config.NodeSize;
        bounds.center = new Vector3(cashedPos.x + cashedCenter.x, cashedPos.y + cashedCenter.y, 0);
        
        _collider.size = Config.NodeSize;
        _collider.offset = Config.Center;

        NodeBounds = bounds;
        
        // With the bounds above and an extend of 6, the check area spans (3.5,-1.5) to
        // (17.5,12.5).
        _overlapEfficiencyCheckBounds.SetMinMax(bounds.min - _cachedOverlapEfficiencyCheckBoundsExtend, bounds.max + _cachedOverlapEfficiencyCheckBoundsExtend);

        CachedNodeBoundsMinX = NodeBounds.min.x;
        CachedNodeBoundsMaxX = NodeBounds.max.x;

        CachedNodeBoundsMinY = NodeBounds.min.y;
        CachedNodeBoundsMaxY = NodeBounds.max.y;
    }
    
    
    private const int OVERLAP_EFFICIENCY_CHECK_FREQ = 5;
    private int _forEfficiencyCheckTickLeft;
    /// <summary>
    /// After a refresh the counter is set to 5, so the next five unforced calls only decrement it
    /// and the sixth refreshes again; a forced call always refreshes and resets the counter.
    /// </summary>
    public void UpdateInRadiusConstructionsEfficiency(bool isForce = false)
    {
        #region For perfomance. We don't call every node position change for perfomance issue
        if (!isForce && _forEfficiencyCheckTickLeft > 0)
        {
            _forEfficiencyCheckTickLeft--;
            return;
        }

        _forEfficiencyCheckTickLeft = OVERLAP_EFFICIENCY_CHECK_FREQ;
        #endregion
        
        // Only renovation constructions in this node's location whose node bounds intersect the
        // enlarged check area are recomputed and flash their efficiency once.
        var constructions = _graphData.GetConstructionByTypeInLocation<BaseRenovationResourceZonesConstruction>(Construction.Location);
        foreach (BaseRenovationResourceZonesConstruction construction in constructions.Where(i => _overlapEfficiencyCheckBounds.Intersects(i.BaseNode.NodeBounds)))
        {
            construction.UpdateEfficiency();
            construction.BaseNode.View.OneTimeShowEfficiency();
        }
    }

    /// <summary>
    /// Moves the node from its release point back to the drag start over 0.35 s with an out-quad
    /// ease, under a global change lock. Each step goes through UpdateNodePosition, so bounds,
    /// links and overlap stay current along the path; at the end the lock is lifted only if no UI
    /// window is open.
    /// </summary>
    private void BackToLastEmptyPosition()
    {
        _isBackToLastEmptyPositionActive = true;
        
        GraphManager.LockChanges(true);
        
        var startMovePosition = transform.position;
        
        // Stopping an earlier animation keeps two lerps from driving the position at once.
        _backToLastEmptyPositionLerp?.Stop();
        _backToLastEmptyPositionLerp = new TokyoLerp(0.35f, EaseType.OutQuad);
        _backToLastEmptyPositionLerp.OnLerpUpdate += (lrp) =>
        {
            UpdateNodePosition(Vector2.Lerp(startMovePosition,_startDragPosition,lrp.Value));
            View.SetWorkOverlapState(IsOverlap);
        };
        _backToLastEmptyPositionLerp.OnLerpEnd += (lrp) =>
        {
            if(!ServiceLocator.Current.Get<UIManager>().HasOpenedWindow)
            {
                GraphManager.LockChanges(false);
            }
            OnBackToLastEmptyPositionComplete?.Invoke(this);
            SetSortingLayer(false);
            _isBackToLastEmptyPositionActive = false;
        };
    }

    /// <summary>
    /// Every left release drops the lock-change subscription made at pointer down, even when
    /// locked, so it never outlives the press.
    /// </summary>
    public void OnPointerUp(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Left)
        {
            GraphManager.OnGlobalChangesLockChange -= OnGlobalChangesLockChange;
        }
        if (IsMoveLocked
            || eventData.button != PointerEventData.InputButton.Left)
        {
            return;
        }

        OnNodeDragEnd();
    }

    /// <summary>
    /// Shared by pointer up and by a global lock raised while the node has moved.
    /// </summary>
    private void OnNodeDragEnd()
    {
        _mouseOffset = Vector3.zero;
        View.SetShadow(false);
	        
        if (IsNodeDragged)
        {
            // CutOverlappedTiles returns early while overlapping, so only a valid drop removes
            // tiles.
            CutOverlappedTiles();
            UpdateLinksSpline();

            // The return animation resets the sorting layer itself when it ends.
            if (IsOverlap)
            {
                BackToLastEmptyPosition();
                View.SetWorkOverlapState(false);
            }
        }

        if (!IsOverlap)
        {
            CheckObjectiveFullOverlap();
            SetSortingLayer(false);
        }
	            
        // No movement since pointer down means a click, which opens the inspector for this
        // construction without a global lock.
        if (!IsNodeDragged)
        {
            ServiceLocator.Current.Get<UIManager>()
                .OpenWindow(WindowType.Inspector, new UIInspectorWindowParams(Construction) {isGlobalLock = false});   
        }
        else
        {
            _audioBridge.Play(_audioBridge.SFX_NodeMouseUp);
        }
        
        IsNodeDragged = false;

        OnMouseUpEvt?.Invoke(this);
    }

    /// <summary>
    /// Unsubscribes on the first lock change of either kind; only a lock arriving after the node
    /// has actually moved ends the drag early.
    /// </summary>
    private void OnGlobalChangesLockChange(bool isLocked)
    {
        GraphManager.OnGlobalChangesLockChange -= OnGlobalChangesLockChange;
        
        if (!isLocked || !IsNodeDragged)
            return;
        OnNodeDragEnd();
    }

    /// <summary>
    /// All splines are rebuilt before any link overlap check, so each check runs against the
    /// updated splines of every pin.
    /// </summary>
    private void UpdateLinksSpline()
    {
        foreach (BasePin pin in _pinsList)
        {
            pin.UpdateLinksSpline();
        }

        foreach (BasePin pin in _pinsList)
        {
            pin.UpdateLinkCheckOverlap();
        }
    }

    /// <summary>
    /// Switches renderers, including inactive children, between the DragNode and Node sorting
    /// layers, skipping sprites on WorkspaceObjects and text parented directly to the radius shape,
    /// then applies the switch to every link on the pins.
    /// </summary>
    private void SetSortingLayer(bool isDrag)
    {
	    var allSprites = transform.GetComponentsInChildren<SpriteRenderer>(true);
	    var allTextMeshPro = transform.GetComponentsInChildren<TextMeshPro>(true);
	    var allCanvases = transform.GetComponentsInChildren<Canvas>(true);
	    var layerToSet =  isDrag ? SortingLayer.NameToID("DragNode") : SortingLayer.NameToID("Node");

	    foreach (SpriteRenderer sprite in allSprites)
	    {
		    if(sprite.sortingLayerName == "WorkspaceObjects")
			    continue;
		    
		    sprite.sortingLayerID = layerToSet;
	    }
	    foreach (TextMeshPro textMeshPro in allTextMeshPro)
	    {
		    if(textMeshPro.transform.parent == RadiusShape.transform)
			    continue;
		    textMeshPro.sortingLayerID = layerToSet;
	    }
	    foreach (Canvas canvas in allCanvases)
	    {
		    canvas.sortingLayerID = layerToSet;
	    }

	    foreach (BaseLink link in PinsList.SelectMany(pin => pin.Links))
	    {
		    link.View.SetSortingLayer(isDrag);
	    }
    }

    /// <summary>
    /// Fetched in SetBaseConstruction; read by the resource zone overlap check and tile cutting.
    /// </summary>
    private ResourceZoneManager _resourceZoneManager;
    
    /// <summary>
    /// The || chain stops at the first hit: another node, an unrenovated zone tile, then a link
    /// spline in this location. The node objectives are also collected here for
    /// CheckObjectiveFullOverlap.
    /// </summary>
    private void CheckOverlap()
    {
	    IEnumerable<BaseNode> graphLocationNodes = _graphData.GraphLocationNodes[Construction.Location];
	    IEnumerable<BaseLink> graphLocationLinks = _graphData.GraphLocationLinks[Construction.Location];
	    IsOverlap = OverlapHelper.OverlapNodeWithNodes(this, graphLocationNodes)
		                     || CheckOverlapResourceZone()
	                     || OverlapHelper.OverlapNodeSplines(this, graphLocationLinks);
	    _overlappedObjectives = _graphData.GraphObjectives.OfType<NodeObjective>();

    }

    private bool CheckOverlapResourceZone()
    {
	    foreach (var resourceZone in _resourceZoneManager.ResourceZones.Where(i => !i.Config.IsRenovated))
	    {
		    // A zone counts as hit when at least one tile lies under the node bounds at that
		    // zone's sibling index.
		    if (_tilemapDB.GetTiles(NodeBounds, resourceZone.SiblingIndex).Count > 0)
		    {
			    return true;
		    }
	    }

	    return false;
    }
    
    /// <summary>
    /// Each node objective fully covered by this node sends its own MoveConstruction quest event,
    /// so several objectives send several events.
    /// </summary>
    private void CheckObjectiveFullOverlap()
    {
	    foreach (var overlappedObjective in _overlappedObjectives)
	    {
		    if (overlappedObjective.CheckFullOverlapForMoveObjectives(this))
			    ServiceLocator.Current.Get<QuestManager>().SendEvent(QuestEventType.MoveConstruction, Config, Construction.Location);
	    }
    }

    /// <summary>
    /// Removes tiles under the node bounds only from renovated zones belonging to the current
    /// location.
    /// </summary>
    public void CutOverlappedTiles()
    {
	    if (IsOverlap)
		    return;
	    
	    List<ResourceZoneDataSO> locationResourceZones = _graphData.CurrentLocation.GetResourceZones();
	    foreach (var resourceZone in _resourceZoneManager.ResourceZones.Where(i => i.Config.IsRenovated && locationResourceZones.Contains(i.Config)))
	    {
		    resourceZone.RemoveTiles(_tilemapDB.GetTiles(NodeBounds,resourceZone.SiblingIndex));
	    }
    }

    #region Connections

    public void OnNodeConnected(BaseLink link)
    {
        Construction.OnNodeConnected(link);
    }

    #endregion

    #region Save

    /// <summary>
    /// Position is saved as x and y only; build progress comes from the node state.
    /// </summary>
    public NodeSaveSchema ToSaveSchema()
    {
        return new NodeSaveSchema()
        {
            ID = ID,
            ConfigID = Config.ID,
            Position = new Vector2SaveSchema(transform.position.x, transform.position.y),
            BuildProgress = NodeState.GetUnderConstructionProgress(),
            Construction = Construction.ToSaveSchema()
        };
    }

    /// <summary>
    /// Node state is restored before the construction.
    /// </summary>
    public void ApplySave(NodeSaveSchema nodeSaveSchema)
    {
        NodeState.ApplySave(nodeSaveSchema);
        Construction.ApplySave(nodeSaveSchema);
    }

    public void ApplyStorageMirrors(NodeSaveSchema nodeSaveSchema)
    {
	    Construction.ApplyRedirect(nodeSaveSchema);
    }

    #endregion
}
