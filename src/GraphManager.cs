/*
 * Builds and runs the node-and-link graph of a game scene as a single MonoBehaviour. Init either
 * generates a random map on a worker task or loads a tilemap, then rebuilds the graph from a
 * LevelSaveSchema in a fixed order: global storage, resource zones, nodes, storage mirrors, node
 * state, links, activation and research effects. The scene managers it creates are registered with
 * the ServiceLocator during Init and unregistered in Dispose. At runtime it spawns nodes and
 * links, charges construction costs, queries storage radii and locations, and reacts to completed
 * research and the end-game quest.
 */
using System;
using System.Linq;
using Cinemachine;
using Dreamteck.Splines;
using CALLENEX.Data;
using CALLENEX.Input;
using CALLENEX.Quests;
using CALLENEX.Research;
using CALLENEX.Services;
using CALLENEX.SoundText;
using CALLENEX.TilemapDB;
using Tokyo;
using Tokyo.Math.Collisions;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class GraphManager : MBSingleton<GraphManager>
{
    #region Events

    /// <summary>
    /// Static, so subscribers hear every LockChanges call; it is raised after IsGlobalChangesLock
    /// is updated.
    /// </summary>
    public static Action<bool> OnGlobalChangesLockChange;

    #endregion

    /// <summary>
    /// Positions snap to 1 / SNAP_STEP units, so a value of 2 gives a half-unit grid.
    /// </summary>
    private const float SNAP_STEP = 2f;

    [SerializeField] private GraphData GraphData;
    [SerializeField] private GameRuntime _gameRuntime;
    [SerializeField] private TilemapDB _tilemapDB;

    [Space]
    [SerializeField] private MeshRenderer _gridBackgroundRenderer;

    [Space]
    [SerializeField] private GameObject _emptyNodePrefab;
    [SerializeField] private GameObject _linkPrefab;

    [SerializeField] private ResourceZoneManager _resourceZoneManager;
    [SerializeField] private SoundTextManager _soundTextManager;
    [SerializeField] private WeatherManager _weatherManager;

    [Space]
    [SerializeField] private Transform _gridPlaneTransform;

    [SerializeField] private GraphLocationRenderer _locationRenderer;
    [SerializeField] private GraphMapGenerator _graphMapGenerator;

    [Space]
    [SerializeField] private Transform _introLogoPosition;

    [SerializeField] private GameObject _introLogoCommon;
    [SerializeField] private GameObject _introLogoPrologue;

    private ResearchManager _researchManager;

    /// <summary>
    /// While true, the public SpawnNode(ConstructionData) ignores further requests, so only one
    /// cursor node is placed at a time.
    /// </summary>
    private bool _isActiveCursorNode;

    private UIManager _uiManager;
    private QuestManager _questManager;
    private CameraManager _cameraManager;
    private MaintenanceManager _maintenanceManager;
    private PlayerStatisticManager _playerStatisticManager;

    [SerializeField] private QuestDataSO _endGameQuest;

    #region Properties
    public GameObject LinkPrefab => _linkPrefab;
    public static bool IsGlobalChangesLock { get; private set; }
    #endregion

    /// <summary>
    /// Rounds x and y to the nearest half unit, and z becomes 0 through the Vector2 conversion. For
    /// example x = 1.3 gives 2.6, which rounds to 3, so the result is 1.5. Mathf.Round sends exact
    /// halves to the even number, so x = 0.25 gives 0.5, which rounds to 0.
    /// </summary>
    public static Vector3 SnapPosition(Vector3 target) => new Vector2(
        Mathf.Round(target.x * SNAP_STEP) / SNAP_STEP,
        Mathf.Round(target.y * SNAP_STEP) / SNAP_STEP
    );

    public System.Collections.IEnumerator Init(LoadFromSaveParams loadFromSaveParams, UIManager uiManager, AchievementsManager achievementsManager, AnalyticsManager analyticsManager, CameraManager cameraManager, LevelSaveSchema saveSchema, Action callback = null)
    {
        _gameRuntime.SetGameSpeed(DataManager.GameSpeedStatuses.Speed1x);

        // GraphData is initialised from the save before any manager is created, so they all start
        // from the loaded graph state.
        GraphData.Init(saveSchema);

        _maintenanceManager = new MaintenanceManager(this);
        _questManager = new QuestManager();
        _researchManager = new ResearchManager(_questManager, achievementsManager);
        _playerStatisticManager = new PlayerStatisticManager();

        ServiceLocator.Current.Register(_questManager);
        ServiceLocator.Current.Register(_researchManager);
        ServiceLocator.Current.Register(_resourceZoneManager);
        ServiceLocator.Current.Register(_soundTextManager);
        ServiceLocator.Current.Register(_maintenanceManager);
        ServiceLocator.Current.Register(_playerStatisticManager);
        ServiceLocator.Current.Register(_weatherManager);

        _uiManager = uiManager;
        _cameraManager = cameraManager;


        if (loadFromSaveParams.IsGenerateRandomMap) {

            var seed = Random.Range(0, Int32.MaxValue);
            // The lambda captures saveSchema, so if the generator replaces it through ref, every
            // later step of Init reads the generated schema. The coroutine does not resume until
            // the task ends.
            yield return new WaitForThreadedTask(() => {
               _graphMapGenerator.Generate(seed, _resourceZoneManager.ResourceZones, ref saveSchema);
            });

            // The seed is stored both as the tilemap key and in GraphData, so a later load with
            // IsRandomMap finds the same map by GraphData.CurrentMapSeed.
            _tilemapDB.SaveCurrent(seed.ToString());
            GraphData.SetMapSeed(seed);
            GraphData.SetLogoPosition(saveSchema.Missions.LogoPosition.ToVector2());
        }
        else if (!GraphData.IsRandomMap)
        {
            _tilemapDB.LoadClassic();
        }
        else if (GraphData.IsRandomMap)
        {
            _tilemapDB.Load(GraphData.CurrentMapSeed.ToString());
        }

        // Includes inactive children, so entities already placed in the scene are registered
        // before the save data is applied.
        foreach (BaseGraphEntity entity in transform.GetComponentsInChildren<BaseGraphEntity>(true))
        {
            GraphData.AddEntity(entity);
        }

        _questManager.ApplySave(saveSchema.Quests);
        _researchManager.ApplySave(saveSchema.Researches);
        _playerStatisticManager.ApplySave(saveSchema.PlayerStatistic);
        _cameraManager.ApplySave(saveSchema.Missions.CameraLocationData);

        // The order matters. Nodes must exist before mirrors and node saves are applied. Mirrors
        // are set on every node before any node's ApplySave runs. Links need both nodes to be
        // findable by ID. Activation follows the links, and replaying research comes last.
        LoadDataFromLevelConfig(saveSchema);
        LoadResourcesZones(saveSchema);
        LoadNodes(saveSchema);
        ApplyStorageMirrors(saveSchema);
        ApplyNodesSave(saveSchema);
        LoadLinks(saveSchema);
        ActivateEntities();
        LoadGraphResearches(saveSchema);

        _uiManager.Init();
        _questManager.Init(analyticsManager, achievementsManager);
        _researchManager.Init();
        _soundTextManager.Init();
        // Init returns the weather manager itself, so the weather save is applied right after it
        // is set up with the maintenance manager.
        _weatherManager.Init(_maintenanceManager).ApplySave(saveSchema.Weather);

        _locationRenderer.Init(_resourceZoneManager, _cameraManager);

        _researchManager.OnResearchComplete += OnResearchComplete;
        _questManager.OnQuestComplete += OnQuestComplete;

        // The quest mode from the save is replaced only when the caller asks for it.
        if (loadFromSaveParams.IsOverwriteQuestMode) {
          _questManager.SetQuestMode(loadFromSaveParams.IsKeyEventsOnlyQuestMode);
        }

        SetupLogo();

        callback?.Invoke();
    }

    public void RenderCurrentLocation()
    {
        _locationRenderer.Render(GraphData.CurrentLocation);
    }

    /// <summary>
    /// Entities are disposed first, then the managers. The research and quest handlers are removed
    /// before those managers are disposed. The unregister calls mirror the seven registrations in
    /// Init.
    /// </summary>
    public void Dispose()
    {
        Debug.Log("[CALLENEX] Start game scene Dispose");
        foreach (var entity in GraphData.GraphEntities) {
            entity.Dispose();
        }

        _uiManager.Dispose();
        _maintenanceManager.Dispose();
        _soundTextManager.Dispose();

        _researchManager.OnResearchComplete -= OnResearchComplete;
        _questManager.OnQuestComplete -= OnQuestComplete;
        _questManager.Dispose();
        _researchManager.Dispose();
        _cameraManager.Dispose();
        _weatherManager.Dispose();

        _locationRenderer.Dispose();

        ServiceLocator.Current.Unregister(_questManager);
        ServiceLocator.Current.Unregister(_researchManager);
        ServiceLocator.Current.Unregister(_resourceZoneManager);
        ServiceLocator.Current.Unregister(_soundTextManager);
        ServiceLocator.Current.Unregister(_maintenanceManager);
        ServiceLocator.Current.Unregister(_playerStatisticManager);
        ServiceLocator.Current.Unregister(_weatherManager);

        Debug.Log("[CALLENEX] Complete game scene Dispose");
    }

    /// <summary>
    /// Copies saved amounts only into location and stuff-type slots that GraphData already holds. A
    /// saved entry for an unknown location or stuff type is skipped, so the save cannot add new
    /// slots.
    /// </summary>
    private void LoadDataFromLevelConfig(LevelSaveSchema schema)
    {
        foreach (var storage in schema.GlobalStuffStorage) {
            foreach (var stuff in storage.Value) {
                StuffType stuffType = DataManager.GetConfig<StuffType>(stuff.Key);
                if (GraphData.GlobalStuffStorage
                    .ContainsKey(storage.Key) &&
                    GraphData.GlobalStuffStorage[storage.Key]
                    .ContainsKey(stuffType)) {
                    GraphData.GlobalStuffStorage[storage.Key][stuffType] = schema.GlobalStuffStorage[storage.Key][stuff.Key];
                }
            }
        }
    }

    private void LoadResourcesZones(LevelSaveSchema schema)
    {
        // Only renovated zones are restored. A zone with no saved entry of the same ID keeps its
        // current state.
        foreach (var rz in _resourceZoneManager.ResourceZones.Where(i => i.Config.IsRenovated)) {
            var rzSchema = schema.RenovationResourceZones.Find(i => i.ID == rz.Config.ID);
            if (rzSchema != null) {
                rz.ApplySave(rzSchema);
            }
        }
    }

    private void LoadNodes(LevelSaveSchema schema)
    {
        // Each node keeps its saved ID, which the later passes and LoadLinks use to find it again.
        foreach (var nodeSaveSchema in schema.Nodes) {
            SpawnNode(nodeSaveSchema);
        }
    }

    private void ApplyStorageMirrors(LevelSaveSchema schema)
    {
        // A saved node that cannot be found by ID is skipped through the null-conditional call.
        foreach (var nodeSaveSchema in schema.Nodes) {
            BaseNode node = GraphData.GetNodeByEntityID(nodeSaveSchema.ID);
            node?.ApplyStorageMirrors(nodeSaveSchema);
        }
    }

    private void ApplyNodesSave(LevelSaveSchema schema)
    {
        foreach (var nodeSaveSchema in schema.Nodes) {
            BaseNode node = GraphData.GetNodeByEntityID(nodeSaveSchema.ID);
            node?.ApplySave(nodeSaveSchema);
        }
    }

    private void LoadLinks(LevelSaveSchema schema)
    {
        // A link is restored only when both ends resolve to matching pins. Otherwise the saved
        // link is dropped without an error.
        foreach (var linkSaveSchema in schema.Links) {
            if (IsAvailableNodesForLinkSpawn(linkSaveSchema, out var inPin, out var outPin)) {
                BaseLink link = SpawnLink();
                if (link == null) {
                    continue;
                }

                link.ApplySave(linkSaveSchema, inPin, outPin);
                link.PreActivate(linkSaveSchema.BehaviourType, true);
            }
        }
    }

    private void ActivateEntities()
    {
        Debug.Log("[CALLENEX] Start game scene Activate");
        // Working storages are activated before the other working nodes.
        foreach (var construction in GraphData.GetConstructionByType<StorageConstruction>()) {
            if (construction.BaseNode.NodeState.State == NodeGeneratorStateType.Work) {
                construction.Activate(true);
            }
        }

        // Selects nodes whose construction is not a storage, so storages are not activated twice.
        foreach (var construction in GraphData.GraphNodes
            .Where(node => node.Construction as StorageConstruction == null)) {
            if (construction.NodeState.State == NodeGeneratorStateType.Work) {
                construction.Construction.Activate(true);
            }
        }

        // Links are activated last, after every working construction is active.
        foreach (var entity in GraphData.GraphEntities) {
            (entity as BaseLink)?.Activate(null);
        }

        Debug.Log("[CALLENEX] Complete game scene Activate");
    }

    private void LoadGraphResearches(LevelSaveSchema schema)
    {
        // Replays each completed research through OnResearchComplete, so the storage-limit
        // increases it grants are applied again on load.
        foreach (string researchID in schema.Researches.CompleteResearches) {
            OnResearchComplete(DataManager.GetConfig<ResearchConfigSO>(researchID));
        }
    }

    private void SetupGridPlane()
    {
        // The grid plane is scaled to the location's size and centred on it. For example, bounds
        // of size 40×20 give a scale of (40, 20, 1).
        var bounds = GraphData.CurrentLocation.Bounds;
        _gridPlaneTransform.localScale = new Vector3(bounds.size.x, bounds.size.y, 1);
        _gridPlaneTransform.position = bounds.center;
    }

    private void SetupLogo()
    {
        // The logo position comes from GraphData, which Init sets from the schema when it
        // generates a map.
        _introLogoPosition.position = GraphData.LogoPosition;

        AvailableContentData availableContentData = DataManager.DataStorage.AvailableContent;
        // With no available-content data, the common logo is shown.
        if (availableContentData == null) {
            _introLogoCommon.SetActive(true);
            _introLogoPrologue.SetActive(false);
            return;
        }

        _introLogoCommon.SetActive(!availableContentData.IsPrologueLogo);
        _introLogoPrologue.SetActive(availableContentData.IsPrologueLogo);
    }

    private System.Collections.IEnumerator UpdateNodesResourceZoneInRadius()
    {
        // Waits one frame end before updating the resource-zone radius of every construction that
        // has one.
        yield return new WaitForEndOfFrame();
        GraphData.GraphNodes.Select(i => i.Construction as BaseResourceZonesConstruction).Where(i => i != null).ToList()
            .ForEach(i => {
                i.UpdateResourceZoneInRadius();
            });
    }

    public void SetHasActiveCursorNode(bool isActive) => _isActiveCursorNode = isActive;

    public void SpawnNode(ConstructionData config)
    {
        if (_isActiveCursorNode) {
            return;
        }

        SetHasActiveCursorNode(true);

        string id = $"{config.ID}_{Guid.NewGuid()}";
        // The new ID is the config ID with a fresh GUID, so each placed node is unique. The node
        // appears at the snapped mouse position and starts in its build state.
        SpawnNode(SnapPosition(InputManager.MouseWorldPosition), id).NodeState.BuildInit(config);
    }

    private void SpawnNode(NodeSaveSchema nodeSaveSchema)
    {
        ConstructionData config = DataManager.GetConfig<ConstructionData>(nodeSaveSchema.ConfigID);
        Vector2 pos = nodeSaveSchema.Position.ToVector2();
        string id = nodeSaveSchema.ID;

        // Restores the node at its saved position with its saved ID and state.
        SpawnNode(pos, id).NodeState.FromSaveInit(config, nodeSaveSchema);
    }

    private BaseNode SpawnNode(Vector2 position, string id)
    {
        // Nodes are parented under this object, and the GameObject is named after the node ID.
        var obj = Instantiate(_emptyNodePrefab, position, Quaternion.identity, transform);
        var node = obj.GetComponent<BaseNode>();
        node.ID = id;
        obj.name = node.ID;

        return node;
    }

    private bool IsAvailableNodesForLinkSpawn(
        LinkSaveSchema linkSaveSchema,
        out BasePin inPin,
        out BasePin outPin
    )
    {
        StuffType linkStuffType = DataManager.GetConfig<StuffType>(linkSaveSchema.StuffTypeID);
        // The in pin is looked up on the link's in node and the out pin on its out node. Both must
        // match the link's stuff type or accept Any.
        inPin = FindTargetPin(linkSaveSchema.InNodeID, linkStuffType, PinType.In);
        outPin = FindTargetPin(linkSaveSchema.OutNodeID, linkStuffType, PinType.Out);

        if (inPin == null || outPin == null) {
            return false;
        }

        return true;
    }

    private BasePin FindTargetPin(string nodeID, StuffType linkStuffType, PinType pinType)
    {
        // A missing node gives null, so the link is dropped. The first input or output pin whose
        // stuff type matches, or which accepts Any, is chosen.
        return GraphData.GetNodeByEntityID(nodeID)?.PinsList
            .FindAll(i => i.Config.PinType == pinType)
            .FirstOrDefault(i => i.Config.StuffType == linkStuffType || i.Config.StuffType == DataManager.StuffTypes.Any);
    }

    public BaseLink SpawnLink()
    {
        // Each link gets a GUID-based ID and is initialised before it is returned. LoadLinks then
        // applies the save and pre-activates it.
        var obj = Instantiate(LinkPrefab, transform);
        var link = obj.GetComponent<BaseLink>();
        link.ID = $"Link_{Guid.NewGuid()}";
        obj.name = link.ID;

        link.Init();

        return link;
    }

    public bool PayForNode(ConstructionData nodeConfig)
    {
        // The full cost list is checked before anything is deducted, so a node that cannot be
        // afforded costs nothing.
        if (!GraphData.IsGlobalStuffEnough(GraphData.CurrentLocation, nodeConfig.CostList)) {
            return false;
        }

        // Every cost entry is taken from the current location's global storage.
        foreach (var stuff in nodeConfig.CostList) {
            GraphData.DescStuff(GraphData.CurrentLocation, stuff.Stuff, stuff.Amount);
        }

        return true;
    }

    public static void LockChanges(bool isLock)
    {
        IsGlobalChangesLock = isLock;
        OnGlobalChangesLockChange?.Invoke(isLock);
    }

    public void SetCurrentLocation(LocationData location)
    {
        // Reading .material gives this renderer its own material instance, so only this background
        // is tinted. The grid plane is then resized to the new location.
        GraphData.CurrentLocation = location;
        _gridBackgroundRenderer.material.SetColor("_BaseColor", location.Color);
        SetupGridPlane();
    }

    public bool IsConstructionInsideStorageRadius(BaseConstruction baseConstruction)
    {
        // Only storages whose node is in the work state count.
        var storages = GraphData.GetConstructionByType<StorageConstruction>().FindAll(i => i.BaseNode.IsWorkState);

        // Returns true if the construction's rectangle touches the influence circle of any
        // storage, measured from that storage node's centre.
        return storages.Any(i => TokyoCollisions.CircleRectangle(i.BaseNode.Center, i.Config.InfluenceRadius, baseConstruction.BaseNode.NodeRect));
    }

    public void StartProductionInRadius(LocationData location, Vector2 position, float radius)
    {
        // A node qualifies only if its distance is strictly less than the radius and it is
        // working. The distance uses the transform's x and y.
        var nodes = GraphData
            .GraphLocationNodes[location]
            .Where(node =>
                Vector2.Distance(position, node.transform.position) < radius &&
                node.NodeState.State == NodeGeneratorStateType.Work
            );

        foreach (var node in nodes)
            node.Construction.OnStorageBuild();
    }

    public System.Collections.Generic.IEnumerable<BaseConstruction> GetCurrentLocationGameplayNodes()
    {
        // The query is lazy, so node states are read when the caller enumerates it and not when
        // this method returns.
        return GraphData.GraphLocationNodes[GraphData.CurrentLocation]
            .Select(i => i.Construction)
            .Where(i => i.Config.IsGameplayNode && i.BaseNode.NodeState.State == NodeGeneratorStateType.Work);
    }

    public BaseConstruction GetGameplayMoveToLocationNode(LocationData location)
    {
        // Searches nodes in every location, whatever their state, and returns null if no gameplay
        // node leads to the location.
        return GraphData.GraphNodes
            .Select(i => i.Construction)
            .FirstOrDefault(i => i.Config.IsGameplayNode && i.Config.goToMissionLocation == location);
    }

    public void ShowAllStorageRadius(bool isShow)
    {
        foreach (var storage in GraphData.GetConstructionByType<StorageConstruction>()) {
            storage.ShowRadius(isShow);
        }
    }

    public void HighlightAllStorageRadius(bool isHighlight)
    {
        foreach (var storage in GraphData.GetConstructionByType<StorageConstruction>()) {
            storage.HighlightRadius(isHighlight);
        }
    }

    public LocationData GetLocationByPosition(Vector2 pos)
    {
        // Returns the first location whose bounds contain the point, or null. Where bounds
        // overlap, the order of the location list decides.
        return DataManager.DataStorage.Locations.FirstOrDefault(i => OverlapHelper.ContainsPointInBoundsIns(i.Bounds, pos));
    }

    private void OnResearchComplete(ResearchConfigSO config)
    {
        // One research can raise several locations' limits. config.Value is cast to int, so 12.7
        // adds 12.
        foreach (var zoneResearch in DataManager.DataStorage.ResearchesStorageCapacity) {
            if (zoneResearch.Researches.Contains(config)) {
                GraphData.IncreaseGlobalStorageLimit(zoneResearch.Location, (int) config.Value);
            }
        }
    }

    private void OnQuestComplete(QuestDataSO quest)
    {
        // Every completed quest except the end-game quest is ignored.
        if (quest != _endGameQuest) {
            return;
        }

        new EndGameCommand().Execute();
    }
}
