/*
 * Takes a node from placement cursor to construction. Either Init method registers the node in the
 * graph's location data, creates a state pipeline and puts it in the cursor state. The pipeline
 * then reports state changes and pin spawn requests back through events. While State is Cursor,
 * Update moves the node with the mouse, tints it on overlap and shows maintenance-radius hints. A
 * left click pays for the node and advances the pipeline to under construction, while right click,
 * Escape or a global change lock discards it. _config and _statePipeline are set only by the Init
 * methods.
 */
using CALLENEX.Data;
using CALLENEX.Graph;
using Tokyo;
using UnityEngine;
using UnityEngine.InputSystem;

public class NodeState : MonoBehaviour
{
    [SerializeField]
    private GraphData _graphData;

    [Header("Resources")]
    [SerializeField]
    private BaseNode _baseNode;

    [SerializeField]
    private GameObject _defaultPin;

    private ConstructionData _config;
    private NodeStateBasePipeline _statePipeline;

    public NodeGeneratorStateType State { get; private set; }

    public void BuildInit(ConstructionData config)
    {
        _config = config;
        // A freshly built node joins the current location; FromSaveInit instead looks the location
        // up from the saved X and Y.
        _graphData.AddLocationEntity(_graphData.CurrentLocation, _baseNode);
        // Subscribed so that view and pin terms are set up when this node's location becomes the
        // current mission zone; the handler then unsubscribes itself.
        _graphData.OnCurrentMissionZoneChanged += OnCurrentMissionZoneChanged;

        _statePipeline = new NodeStateFromBuildPipeline(_baseNode, config);
        _statePipeline.OnStateChange += OnStateChanged;
        _statePipeline.OnNeedPinSpawn += OnNeedPinSpawn;
        _statePipeline.SetCursorState();
    }

    public void FromSaveInit(ConstructionData config, NodeSaveSchema nodeSaveSchema)
    {
        _config = config;
        _graphData.AddLocationEntity(DataManager.GetLocationByPosition(nodeSaveSchema.Position.X, nodeSaveSchema.Position.Y), _baseNode);
        _graphData.OnCurrentMissionZoneChanged += OnCurrentMissionZoneChanged;

        // The pipeline is told only whether construction had started, that is, whether saved
        // BuildProgress is above 0; ApplySave supplies the amount.
        _statePipeline = new NodeStateFromSavePipeline(_baseNode, config, nodeSaveSchema.BuildProgress > 0);
        _statePipeline.OnStateChange += OnStateChanged;
        _statePipeline.OnNeedPinSpawn += OnNeedPinSpawn;
        _statePipeline.SetCursorState();
    }

    private void OnStateChanged(NodeGeneratorStateType newState)
    {
        State = newState;
    }

    private void OnCurrentMissionZoneChanged(LocationData locationData)
    {
        // Events for other locations are ignored and leave the subscription in place.
        if (_baseNode.Construction.Location != locationData)
        {
            return;
        }
        _baseNode.View.SetupTerms();
        foreach(var pin in _baseNode.PinsList)
        {
            pin.SetupTerm();
        }

        _graphData.OnCurrentMissionZoneChanged -= OnCurrentMissionZoneChanged;
    }

    private void OnDestroy()
    {
        // Removing the handler again does nothing if it already unsubscribed itself.
        _graphData.OnCurrentMissionZoneChanged -= OnCurrentMissionZoneChanged;
        if (_statePipeline != null)
        {
            _statePipeline.OnStateChange -= OnStateChanged;
            _statePipeline.OnNeedPinSpawn -= OnNeedPinSpawn;
        }
        _statePipeline?.Dispose();
    }

    void Update()
    {
        if (State == NodeGeneratorStateType.Cursor)
        {
            // The storage-radius query runs only when the position changed, while the overlap tint
            // is refreshed every frame.
            var isPositionChange = _baseNode.UpdateNodePositionByMouse();
            UpdateCursorColorByOverlap(_baseNode.IsOverlap);
            if (isPositionChange)
            {
                var isInsideMaintenanceRadius = MBSingleton<GraphManager>.Instance().IsConstructionInsideStorageRadius(_baseNode.Construction);
                ShowOutOfMaintenanceRadiusStatusIcon(isInsideMaintenanceRadius);
                // Storage radii are highlighted only while the node is outside the maintenance
                // radius.
                HighlightAllStorageRadius(!isInsideMaintenanceRadius);
            }

            var isClickButtonDown = Mouse.current.leftButton.wasPressedThisFrame;
            var isEscapeButtonDown = Mouse.current.rightButton.wasPressedThisFrame || Keyboard.current.escapeKey.wasPressedThisFrame;
            var isShiftPress = Keyboard.current.leftShiftKey.isPressed;

            // A click on an overlapping spot is ignored, and the node stays a cursor.
            if (isClickButtonDown && !_baseNode.IsOverlap)
            {
                // If payment fails, the cursor node is discarded rather than kept waiting.
                if (!MBSingleton<GraphManager>.Instance().PayForNode(_config))
                {
                    DestroyNode();
                    return;
                }
                _statePipeline.SetUnderConstructionState();
                _baseNode.CutOverlappedTiles();
                MBSingleton<GraphManager>.Instance().SetHasActiveCursorNode(false);
                // Holding left Shift spawns another cursor node of the same config right away for
                // repeated placement, and the storage highlight is left on for it.
                if (isShiftPress)
                {
                    MBSingleton<GraphManager>.Instance().SpawnNode(_baseNode.Construction.Config);
                }
                else
                {
                    HighlightAllStorageRadius(false);
                }
            }

            if (isEscapeButtonDown || GraphManager.IsGlobalChangesLock)
            {
                DestroyNode();
            }
        }
    }

    private void UpdateCursorColorByOverlap(bool isOverlap)
    {
        _baseNode.View.SetCursorOverlapState(isOverlap);
    }

    /// <summary>
    /// Unity defers Destroy to the end of the frame, so the cleanup calls after it still run on
    /// this object.
    /// </summary>
    private void DestroyNode()
    {
        Destroy(gameObject);
        HighlightAllStorageRadius(false);
        _statePipeline.DestroyNode();
        MBSingleton<GraphManager>.Instance().SetHasActiveCursorNode(false);
    }

    private void HighlightAllStorageRadius(bool isHighlight)
    {
        // Only constructions that have a maintenance cost and are not storages use the radius
        // highlight and the out-of-radius icon.
        if (_config.MaintenanceCost.Count > 0 && !DataManager.Constructions.Storages.Contains(_config))
        {
            MBSingleton<GraphManager>.Instance().HighlightAllStorageRadius(isHighlight);
        }
    }

    private void ShowOutOfMaintenanceRadiusStatusIcon(bool isInsideMaintenanceRadius)
    {
        if (_config.MaintenanceCost.Count > 0 && !DataManager.Constructions.Storages.Contains(_config))
        {
            _baseNode.View.ShowOutOfMaintenanceRadiusStatusIcon(!isInsideMaintenanceRadius);
            return;
        }

        _baseNode.View.ShowOutOfMaintenanceRadiusStatusIcon(false);
    }

    private void OnNeedPinSpawn(PinConfig pinConfig, Vector2 pos)
    {
        // Clones the template pin under the same parent, taking x and y from the pipeline and
        // keeping the template's z.
        var newObj = Instantiate(_defaultPin, _defaultPin.transform.parent);
        newObj.transform.localPosition = new Vector3(pos.x, pos.y, newObj.transform.localPosition.z);
        var newPin = newObj.GetComponent<BasePin>();
        newObj.SetActive(true);
        _baseNode.AddPin(newPin, pinConfig);

        // Locked pins, and pins on Trigger-group constructions, are added to the node but then
        // hidden; ShowPin can activate them later.
        if (!pinConfig.IsUnlocked || _baseNode.Construction.Config.ConstructionBehaviourGroup == ConstructionBehaviourGroupType.Trigger)
        {
            newObj.SetActive(false);
        }
    }

    public void ShowPin(BasePin pin)
    {
        pin.gameObject.SetActive(true);
    }

    public float GetUnderConstructionProgress()
    {
        return _statePipeline.GetUnderConstructionProgress();
    }

    public void ApplySave(NodeSaveSchema nodeSaveSchema)
    {
        // Zero progress means there is nothing to restore.
        if (nodeSaveSchema.BuildProgress == 0)
        {
            return;
        }

        _statePipeline.SetUnderConstructionProgress(nodeSaveSchema.BuildProgress);
    }
}
