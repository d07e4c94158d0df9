/*
 * Runs one building on the graph. It keeps an input and an output counter per resource, starts a
 * recipe whose inputs are stocked and whose outputs fit, and runs it on a timed lerp. When the
 * lerp ends, the outputs go into this building's output storage, or into a redirected
 * construction's storage, and are pushed out one unit at a time along ready links. Init must run
 * before Activate and ApplySave, because it creates the storage keys. Activate then subscribes to
 * storage replacements and starts production, and status changes go through SetProductionStatus,
 * which can start or abort production or ask for maintenance. Dragging the node aborts production
 * and transfers, releasing it restarts both, and ToSaveSchema and ApplySave round-trip counters,
 * pause state and the active recipe's progress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALLENEX.Quests;
using Tokyo;
using UniRx;
using UnityEngine;
using Random = System.Random;

/// <summary>
/// A MonoBehaviour, so the 2D trigger callbacks below only fire when the object has a trigger
/// collider that overlaps a weather object.
/// </summary>
public class BaseConstruction : MonoBehaviour
{
    /// <summary>
    /// Raised only from SetProductionStatus, and only when the status actually changes.
    /// </summary>
    public Action<ProductionStatusType> OnProductionStatusChange;
    /// <summary>
    /// Raised with the lerp progress on each update. It is also raised with 0 when a recipe
    /// finishes or is aborted, so listeners can reset their progress display.
    /// </summary>
    public Action<ProductionRecipe, float> OnProductionProgressChange;
    /// <summary>
    /// Raised from Activate and on every weather trigger enter or exit. It passes the same list
    /// instance each time, so a subscriber sees its later changes.
    /// </summary>
    public Action<List<ConstructionEffect>> OnConstructionEffectsChange;

    public ConstructionData Config { get; private set; }
    public BaseNode BaseNode { get; private set; }
    /// <summary>
    /// Has one key per input pin StuffType, each set to 0 in Init. StartProduction subtracts recipe
    /// inputs, AbortProduction adds them back, and OnTransferReceiving adds one unit per arrival.
    /// </summary>
    public ReactiveDictionary<StuffType, int> IncomeStorage { get; private set; } = new ReactiveDictionary<StuffType, int>();
    /// <summary>
    /// Has one key per output pin StuffType. EnrollProductionStuff adds finished output clamped to
    /// the storage limit, and TransferStuff removes one unit per send.
    /// </summary>
    public ReactiveDictionary<StuffType, int> OutcomeStorage { get; private set; } = new ReactiveDictionary<StuffType, int>();
    /// <summary>
    /// Production time left before maintenance is needed. It drops by MaintenanceTickTime on each
    /// lerp update, and a negative value halts production with NoMaintenance.
    /// </summary>
    public ReactiveProperty<float> MaintenanceTimeLeft { get; private set; } = new ReactiveProperty<float>();
    public ReactiveProperty<ProductionStatusMessageType> ProductionStatusMessage { get; private set; } = new ReactiveProperty<ProductionStatusMessageType>();
    /// <summary>
    /// True while a lerp exists and has not ended. A lerp that is paused for maintenance still
    /// counts as active.
    /// </summary>
    protected bool IsProductionActive => _productionLerp is { IsEnded: false };
    public LocationData Location { get; private set; }
    public ProductionStatusType ProductionStatus { get; private set; }
    /// <summary>
    /// Grows by MaintenanceTickTime on each lerp update and is saved and restored with the
    /// building.
    /// </summary>
    public float ProductionUptime { get; private set; }

    /// <summary>
    /// A building with no maintenance cost skips every maintenance check and never drains
    /// MaintenanceTimeLeft.
    /// </summary>
    private bool IsMaintainable => Config.MaintenanceCost.Count > 0;

    /// <summary>
    /// Read by GetProductionTime, which adds (1 - _efficiency) * 2 times the base time. A value of
    /// 0.5 therefore doubles the production time, and 1 adds nothing.
    /// </summary>
    protected float _efficiency = 1f;
    public List<UIConstructionInspectorButtonHandler> InspectorButtonHandlers = new ();
    protected ProductionRecipe _currentProductionRecipe;
    protected TokyoLerp _productionLerp;
    /// <summary>
    /// The last recipe RollRecipe picked. It is used to rotate through the ready recipes in
    /// Config.Recipes order.
    /// </summary>
    private ProductionRecipe _latestRollRecipe;
    private List<ConstructionEffect> _activeEffects = new ();
    /// <summary>
    /// Set by ApplyRedirect. When set, finished output and the storage-space checks use this
    /// construction's OutcomeStorage and pin limits instead of this building's own.
    /// </summary>
    private BaseConstruction _outcomeMirror;
    /// <summary>
    /// Visited list for the recursive any-any link search. It is cleared at the start of each
    /// AvailableOutTransferLinks call, so a cycle of links ends the search instead of looping.
    /// </summary>
    private List<BaseLink> _allReadyCheckedLinks = new List<BaseLink>();
    private MaintenanceManager _maintenanceManager;
    private QuestManager _questManager;
    private PlayerStatisticManager _playerStatisticManager;

    /// <summary>
    /// Must run first: it stores config and node, fetches the services, and creates one zero
    /// counter per pin.
    /// </summary>
    public virtual void Init(ConstructionData config, BaseNode baseNode)
    {
        Config = config;
        BaseNode = baseNode;

        _maintenanceManager = ServiceLocator.Current.Get<MaintenanceManager>();
        _questManager = ServiceLocator.Current.Get<QuestManager>();
        _playerStatisticManager = ServiceLocator.Current.Get<PlayerStatisticManager>();
        // The current location is only a default here. ApplySave replaces it with the location
        // found at the node's saved position.
        Location = DataManager.GraphData.CurrentLocation;

        SetProductionStatus(ProductionStatusType.Normal, ProductionStatusMessageType.Normal);

        foreach (PinConfig pinConfig in config.PinsIn)
        {
            if (pinConfig.StuffType == null)
            {
                Debug.LogError($"[CALLENEX] Missing pin StuffType for {Config.ID}");
            }

            // StuffTypes must be unique among input pins, because Add rejects a duplicate key.
            IncomeStorage.Add(pinConfig.StuffType, 0);
        }

        foreach (PinConfig pinConfig in config.PinsOut)
        {
            if (pinConfig.StuffType == null)
            {
                Debug.LogError($"[CALLENEX] Missing pin StuffType for {Config.ID}");
            }

            OutcomeStorage.Add(pinConfig.StuffType, 0);
        }

        // The pause button is offered to every building that is neither a storage nor a gameplay
        // node, and to gameplay nodes only when they have recipes. Its initial toggle state says
        // whether the building is already Paused.
        if ((!DataManager.Constructions.Storages.Contains(Config) && !Config.IsGameplayNode) || (Config.IsGameplayNode && Config.Recipes.Count > 0))
        {
            InspectorButtonHandlers.Add(new UIConstructionInspectorButtonHandler("Terms/term.pause", true, ProductionStatus == ProductionStatusType.Paused, TogglePause));
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        AddRemoveEffects(true, other);
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        AddRemoveEffects(false, other);
    }

    /// <summary>
    /// Output cap for one resource: the pin's StorageLimit, reduced by the running recipe's yield
    /// of that resource so space stays reserved for it. Example: limit 10 with a recipe running
    /// that yields 3 gives 7. Idle, it gives 10. An output pin of that type must exist for the
    /// lookup.
    /// </summary>
    protected virtual int GetStorageLimitByStuff(StuffType stuffType)
    {
        int outputStorageLimit = Config.PinsOut.Find(i => i.StuffType == stuffType).StorageLimit;

        if (IsProductionActive)
        {
            CostElement producingStuff = _currentProductionRecipe.Out.Find(i => i.Stuff == stuffType);

            if (producingStuff != null)
            {
                outputStorageLimit -= producingStuff.Amount;
            }
        }

        return outputStorageLimit;
    }

    /// <summary>
    /// Same pin lookup against the mirror's config. It has no reservation for a running recipe.
    /// </summary>
    private int GetMirrorStorageLimitByStuff(StuffType stuffType) =>
        _outcomeMirror.Config.PinsOut.Find(i => i.StuffType == stuffType).StorageLimit;

    public float GetEfficiency() => _efficiency;

    /// <summary>
    /// AddTo ties both subscriptions to this component's lifetime. ObserveReplace only fires when
    /// an existing key is overwritten, so the Add calls made in Init do not notify pins.
    /// </summary>
    public virtual void Activate(bool isFromSave = false)
    {
        OutcomeStorage.ObserveReplace().Subscribe(x => OnOutcomeStorageChange(x.Key)).AddTo(this);
        IncomeStorage.ObserveReplace().Subscribe(x => OnIncomeStorageChange(x.Key)).AddTo(this);

        OnConstructionEffectsChange?.Invoke(_activeEffects);

        // These handlers are removed again in OnDisable.
        BaseNode.OnMouseDownEvt += OnNodeMouseDown;
        BaseNode.OnMouseDragEvt += OnNodeMouseDrag;
        BaseNode.OnMouseUpEvt += OnNodeMouseUp;
        BaseNode.OnNodeChangePos += OnNodeChangePos;
        BaseNode.OnBackToLastEmptyPositionComplete += OnNodeBackToLastEmptyPositionComplete;

        StartProduction();
    }

    /// <summary>
    /// The sound-text status and the message are refreshed on every call, even when the status
    /// stays the same. The switch below runs only on a real change: Paused aborts the recipe and
    /// refunds its inputs, NoMaintenance asks the maintenance manager for a delivery, and
    /// NoResources has no extra action.
    /// </summary>
    private void SetProductionStatus(ProductionStatusType switchToProductionStatus, ProductionStatusMessageType statusMessage)
    {
        DataManager.GraphData.ChangeConstructionProductionStatusForSoundTexts(this, switchToProductionStatus);

        SetProductionStatusMessage(statusMessage);

        if (ProductionStatus == switchToProductionStatus)
        {
            return;
        }

        ProductionStatusType previousStatus = ProductionStatus;
        ProductionStatus = switchToProductionStatus;

        switch (ProductionStatus)
        {
            case ProductionStatusType.Normal:
            {
                // Coming back from NoResources or NoMaintenance does not restart here, because
                // StartProduction itself sets Normal just before it begins a recipe, and restarting
                // would recurse into it.
                if (previousStatus != ProductionStatusType.NoResources && previousStatus != ProductionStatusType.NoMaintenance)
                {
                    StartProduction();
                }
                break;
            }
            case ProductionStatusType.Paused:
            {
                AbortProduction();
                break;
            }
            case ProductionStatusType.NoMaintenance:
            {
                _maintenanceManager.RequestMaintenance(this);
                break;
            }
        }

        OnProductionStatusChange?.Invoke(ProductionStatus);
    }

    /// <summary>
    /// None means keep the current message. StartProduction uses this when the custom rules reject
    /// every recipe.
    /// </summary>
    protected void SetProductionStatusMessage(ProductionStatusMessageType statusMessage)
    {
        if (statusMessage == ProductionStatusMessageType.None)
        {
            return;
        }

        ProductionStatusMessage.Value = statusMessage;
    }

    /// <summary>
    /// Stops the lerp without refunding the inputs, detaches the node handlers and buttons, and
    /// removes the node from the activated entities of Location.
    /// </summary>
    protected virtual void OnDisable()
    {
        _productionLerp?.Stop();

        BaseNode.OnMouseDownEvt -= OnNodeMouseDown;
        BaseNode.OnMouseDragEvt -= OnNodeMouseDrag;
        BaseNode.OnMouseUpEvt -= OnNodeMouseUp;
        BaseNode.OnNodeChangePos -= OnNodeChangePos;
        BaseNode.OnBackToLastEmptyPositionComplete -= OnNodeBackToLastEmptyPositionComplete;

        InspectorButtonHandlers.Clear();
        
        DataManager.GraphData.RemoveActivatedEntity(Location, BaseNode);
    }
    
    /// <summary>
    /// The handler's new toggle state is true when going from running to Paused. Leaving Paused
    /// switches to Normal, and since the previous status was Paused, SetProductionStatus restarts
    /// production.
    /// </summary>
    private void TogglePause(UIConstructionInspectorButtonHandler handler)
    {
        handler.ToggleState = ProductionStatus != ProductionStatusType.Paused;
        ProductionStatusType switchToProductionStatus = ProductionStatus == ProductionStatusType.Paused ? ProductionStatusType.Normal : ProductionStatusType.Paused;
        ProductionStatusMessageType statusMessage = ProductionStatus == ProductionStatusType.Paused ? ProductionStatusMessageType.Normal : ProductionStatusMessageType.Paused;

        SetProductionStatus(switchToProductionStatus, statusMessage);
    }

    /// <summary>
    /// AbortProduction first returns the running recipe's inputs to IncomeStorage. Then the full
    /// build cost is credited to the location, the building leaves the maintenance queue, and its
    /// sound-text status is set to NoResources before the node itself is demolished.
    /// </summary>
    public void Demolish()
    {
        AbortProduction();

        // Возвращаем ресурсы на склад эпицентра
        foreach (CostElement cost in Config.CostList)
        {
            // Стройка скрыта, достаточно пополнить данные эпицентра.
            DataManager.GraphData.IncStuff(Location, cost.Stuff, cost.Amount);
        }

        _maintenanceManager.RemoveFromMaintenance(this);
        DataManager.GraphData.ChangeConstructionProductionStatusForSoundTexts(this, ProductionStatusType.NoResources);

        _playerStatisticManager.NodesDestroyedInc();

        BaseNode.Demolish();
    }

    public void OnIncomeStorageChange(StuffType stuff)
    {
        // Changes to resources this building has no input pin for, not even an Any pin, are
        // ignored.
        if (Config.PinsIn.Find(i => i.StuffType == stuff || i.StuffType == DataManager.StuffTypes.Any) == null)
        {
            return;
        }

        // Every In pin of the exact type and every Any In pin is told about the change.
        foreach (BasePin pin in BaseNode.PinsList.Where(i => i.Config.PinType == PinType.In && (i.Config.StuffType == stuff || i.Config.StuffType == DataManager.StuffTypes.Any)))
        {
            pin.OnIncomeStorageChange(stuff);
        }
    }

    public void OnOutcomeStorageChange(StuffType stuff)
    {
        if (Config.PinsOut.Find(i => i.StuffType == stuff || i.StuffType == DataManager.StuffTypes.Any) == null)
        {
            return;
        }

        // Every Out pin of the exact type and every Any Out pin is told about the change.
        foreach (BasePin pin in BaseNode.PinsList.Where(i => i.Config.PinType == PinType.Out && (i.Config.StuffType == stuff || i.Config.StuffType == DataManager.StuffTypes.Any)))
        {
            pin.OnOutcomeStorageChange(stuff);
        }
    }

    /// <summary>
    /// Each check below either returns or narrows the choice, and their order matters. Paused,
    /// dragged, already running or recipe-less buildings do nothing. A lerp paused for maintenance
    /// resumes instead of rolling a new recipe. Then the ready recipes are filtered by stock, by
    /// space and by subclass rules, and maintenance is checked last, just before inputs are taken.
    /// </summary>
    protected virtual void StartProduction()
    {
        if (ProductionStatus == ProductionStatusType.Paused)
        {
            return;
        }

        if (BaseNode.IsNodeDragged)
        {
            return;
        }

        if (IsProductionActive && _currentProductionRecipe != null && !_productionLerp.IsPaused)
        {
            return;
        }

        if (Config.Recipes.Count == 0)
        {
            return;
        }

        // Resumes only when more than one tick of maintenance time is left. The resumed lerp keeps
        // its progress, and its inputs were already taken.
        if (IsMaintainable && IsProductionActive && _productionLerp.IsPaused && MaintenanceTimeLeft.Value > MaintenanceManager.MaintenanceTickTime)
        {
            _productionLerp.Resume();
            SetProductionStatus(ProductionStatusType.Normal, ProductionStatusMessageType.Normal);
            return;
        }

        List<ProductionRecipe> availableRecipes = GetReadyRecipes();

        if (availableRecipes.Count == 0)
        {
            // NoResources does not retry by itself. OnTransferReceiving and TransferStuff call
            // StartProduction again when stock or space changes.
            SetProductionStatus(ProductionStatusType.NoResources, ProductionStatusMessageType.NoResources);
            return;
        }

        availableRecipes = CutOutOfStorageLimitsRecipes(availableRecipes);

        if (availableRecipes.Count == 0)
        {
            // Only the message changes and the status stays as it was. Every unit sent by
            // TransferStuff triggers a retry once space frees up.
            SetProductionStatusMessage(ProductionStatusMessageType.NoEmptySpaceInStorage);
            return;
        }

        availableRecipes = CustomCutProductionRecipeRules(availableRecipes);

        if (availableRecipes.Count == 0)
        {
            SetProductionStatus(ProductionStatusType.NoResources, ProductionStatusMessageType.None);
            return;
        }

        if (IsMaintainable && MaintenanceTimeLeft.Value < 0)
        {
            // The message tells apart a building outside every storage radius from one that simply
            // ran out of maintenance time.
            ProductionStatusMessageType statusMessage = GraphManager.Instance().IsConstructionInsideStorageRadius(this) ? ProductionStatusMessageType.NoMaintenance : ProductionStatusMessageType.OutOfStorageRadius;
            SetProductionStatus(ProductionStatusType.NoMaintenance, statusMessage);
            return;
        }

        SetProductionStatus(ProductionStatusType.Normal, ProductionStatusMessageType.Normal);

        _currentProductionRecipe = RollRecipe(availableRecipes);

        // Inputs are charged when a recipe starts, not when it ends. Entries with a null Stuff
        // cost nothing, and AbortProduction returns the rest.
        foreach (CostElement cost in _currentProductionRecipe.In)
        {
            if (cost.Stuff != null)
            {
                IncomeStorage[cost.Stuff] -= cost.Amount;
            }
        }

        SetupProductionLerp();
    }

    /// <summary>
    /// Rotates through the ready recipes in Config.Recipes order. The first call, or a single
    /// candidate, takes the first one; otherwise it takes the next ready index above the last pick,
    /// wrapping to the lowest. Example: the last pick was 1 with 0 and 2 ready, so 2 is chosen; the
    /// last pick was 2 with 0 and 1 ready, so nothing lies above and 0 is chosen.
    /// </summary>
    protected virtual ProductionRecipe RollRecipe(List<ProductionRecipe> productionRecipes)
    {
        if (_latestRollRecipe == null || productionRecipes.Count == 1)
        {
            ProductionRecipe recipe = productionRecipes.First();
            _latestRollRecipe = recipe;
            return recipe;
        }

        int nextRecipeIndex = -1;
        int latestIndex = Config.Recipes.IndexOf(_latestRollRecipe);

        // GetReadyRecipes builds its list in Config order, so as long as the filters keep that
        // order, First is the lowest index.
        List<int> recipeIndexes = productionRecipes.Select(recipe => Config.Recipes.IndexOf(recipe)).ToList();
        List<int> foundIndexes = recipeIndexes.FindAll(i => i > latestIndex);

        if (foundIndexes.Count == 0)
        {
            nextRecipeIndex = recipeIndexes.First();
        }

        // When every ready recipe lies above the last one, the nearest is taken. For example,
        // after index 0 with 1 and 2 ready, index 1 wins over 2.
        if (foundIndexes.Count == recipeIndexes.Count)
        {
            nextRecipeIndex = recipeIndexes.First();
        }

        if (nextRecipeIndex == -1)
        {
            nextRecipeIndex = recipeIndexes.Find(i => i > latestIndex);
        }

        _latestRollRecipe = Config.Recipes[nextRecipeIndex];

        return _latestRollRecipe;
    }

    /// <summary>
    /// Builds a new lerp for the recipe's base time. Each update rescales time so the run lasts
    /// GetProductionTime, even if weather effects change during it. Example: base 10 s and
    /// effective 15 s give a time scale of 10/15, about 0.67, so the run takes 15 s.
    /// </summary>
    private void SetupProductionLerp()
    {
        _productionLerp?.Stop();

        float productionTime = Config.GetProductionTime(_currentProductionRecipe.IsRenovation);
        _productionLerp = new TokyoLerp(productionTime);

        _productionLerp.OnLerpUpdate += lerp =>
        {
            float productionTimeWithEffects = GetProductionTime(_currentProductionRecipe);
            _productionLerp.SetManualTimeScale(productionTime / productionTimeWithEffects);

            OnProductionProgressChange?.Invoke(_currentProductionRecipe, lerp.Progress);

            if (IsMaintainable)
            {
                if (MaintenanceTimeLeft.Value < 0)
                {
                    // Pausing keeps the progress. MaintenanceDelivered later refills the time and
                    // StartProduction resumes this same lerp.
                    lerp.Pause();
                    SetProductionStatus(ProductionStatusType.NoMaintenance, ProductionStatusMessageType.NoMaintenance);
                }
                else
                {
                    // Maintenance time and uptime move by a fixed MaintenanceTickTime on each
                    // update callback.
                    MaintenanceTimeLeft.Value -= MaintenanceManager.MaintenanceTickTime;
                }
            }

            ProductionUptime += MaintenanceManager.MaintenanceTickTime;
        };

        // When the lerp ends, FinishProduction delivers the outputs and chains the next recipe.
        _productionLerp.OnLerpEnd += _ => FinishProduction();
    }

    /// <summary>
    /// Refills maintenance to the base time from graph data, then retries production, which resumes
    /// a lerp that was paused for maintenance.
    /// </summary>
    public void MaintenanceDelivered()
    {
        MaintenanceTimeLeft.Value = DataManager.GraphData.BaseMaintenanceTime;
        StartProduction();
    }

    /// <summary>
    /// Hook for subclasses to drop recipes after the stock and space filters. An empty result makes
    /// StartProduction set NoResources without changing the message.
    /// </summary>
    protected virtual List<ProductionRecipe> CustomCutProductionRecipeRules(List<ProductionRecipe> productionRecipes) => productionRecipes;
    
    /// <summary>
    /// Resets the progress display, delivers the outputs, then calls StartProduction to roll the
    /// next recipe. Renovation recipes deliver nothing. A recipe with no real inputs and only real
    /// outputs counts its total output as extracted resources.
    /// </summary>
    protected virtual void FinishProduction()
    {
        _productionLerp?.Stop();
        OnProductionProgressChange?.Invoke(_currentProductionRecipe, 0);

        if (_currentProductionRecipe != null && !_currentProductionRecipe.IsRenovation)
        {
            if (_currentProductionRecipe.In.All(i => i.Stuff == null) &&
                _currentProductionRecipe.Out.All(i => i.Stuff != null))
            {
                _playerStatisticManager.ResourcesExtractedInc(_currentProductionRecipe.Out.Sum(i => i.Amount));
            }

            foreach (CostElement costElement in _currentProductionRecipe.Out.Where(costElement => costElement.Stuff != null))
            {
                // Without a mirror, the output goes into this building's own storage and is pushed
                // out right away.
                if (_outcomeMirror == null)
                {
                    EnrollProductionStuff(costElement);
                    continue;
                }

                // With a mirror, the output goes into the mirror's storage under the mirror's
                // limit. One SendToMission quest event is sent per unit for the mirror's location,
                // so an amount of 3 sends 3 events.
                _outcomeMirror.EnrollProductionStuff(costElement);

                for (int i = 0; i < costElement.Amount; i++)
                {
                    _questManager.SendEvent(QuestEventType.SendToMission, costElement.Stuff, _outcomeMirror.Location);
                }
            }
        }

        StartProduction();
    }

    /// <summary>
    /// Refunds the running recipe's real inputs and stops the lerp. It does nothing when no lerp is
    /// active. A lerp paused for maintenance counts as active, so its inputs are refunded too.
    /// </summary>
    protected void AbortProduction()
    {
        if (!IsProductionActive)
        {
            return;
        }

        for (int i = 0; i < _currentProductionRecipe.In.Count; i++)
        {
            if (_currentProductionRecipe.In[i].Stuff != null)
            {
                IncomeStorage[_currentProductionRecipe.In[i].Stuff] += _currentProductionRecipe.In[i].Amount;
            }
        }

        _productionLerp?.Stop();
        OnProductionProgressChange?.Invoke(_currentProductionRecipe, 0);
    }

    /// <summary>
    /// Filters all outgoing candidates to one type. Passing Any returns every candidate unfiltered.
    /// </summary>
    protected List<(BaseLink link, StuffType stuffType)> AvailableOutTransferLinks(StuffType stuffType)
    {
        List<(BaseLink link, StuffType stuffType)> allAvailableLinks = AvailableOutTransferLinks();

        if (stuffType == DataManager.StuffTypes.Any)
        {
            return allAvailableLinks;
        }

        return allAvailableLinks.Where(i => i.stuffType == stuffType).ToList();
    }

    /// <summary>
    /// Collects the outgoing links that can take a unit now, each tagged with the type to send. A
    /// typed link qualifies when it is ready for its type and this building holds some of it. An
    /// any-any link qualifies, tagged Any, when it is ready and ends at a storage. Any other
    /// any-any link needs a recursive search for a ready link further along.
    /// </summary>
    protected List<(BaseLink link, StuffType stuffType)> AvailableOutTransferLinks()
    {
        List<(BaseLink link, StuffType stuffType)> result = new List<(BaseLink link, StuffType stuffType)>();
        // One visited list is shared by every link in this call, so each link is checked at most
        // once.
        _allReadyCheckedLinks.Clear();

        foreach (BasePin pin in BaseNode.PinsList.FindAll(i => i.Config.PinType == PinType.Out && i.Links.Count > 0))
        {
            foreach (BaseLink link in pin.Links)
            {
                if (link.IsAnyAnyLink() == false)
                {
                    if (link.IsReadyToTransfer(link.LinkStuffType) && IsStuffEnoughToTransfer(link.LinkStuffType))
                    {
                        result.Add((link, link.LinkStuffType));
                        continue;
                    }
                }

                if (link.IsReady() && link.IsAnyAnyLink() && DataManager.Constructions.Storages.Contains(link.InPin.BaseNode.Construction.Config))
                {
                    result.Add((link, DataManager.StuffTypes.Any));
                    continue;
                }

                if (link.IsAnyAnyLink())
                {
                    (bool, StuffType) entity = IsAvailableAnyAnyTransfer(link, ref _allReadyCheckedLinks);

                    if (entity.Item1 == true && IsStuffEnoughToTransfer(entity.Item2))
                    {
                        result.Add((link, entity.Item2));
                    }
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Any means at least one output counter is above zero. A type with no output counter counts as
    /// empty.
    /// </summary>
    protected virtual bool IsStuffEnoughToTransfer(StuffType stuffType)
    {
        if (stuffType == DataManager.StuffTypes.Any)
        {
            return OutcomeStorage.Any(i => i.Value > 0);
        }

        return OutcomeStorage.ContainsKey(stuffType) && OutcomeStorage[stuffType] > 0;
    }

    /// <summary>
    /// Depth-first search along any-any links. Each link is marked visited, and the ref list
    /// carries the marks through the recursion so cycles stop. It returns the first ready typed
    /// link found, or Any when a ready any-any link reaches a storage.
    /// </summary>
    private (bool isReady, StuffType linkStuffType) IsAvailableAnyAnyTransfer(BaseLink checkLink, ref List<BaseLink> allReadyCheckedLinks)
    {
        if (allReadyCheckedLinks.Contains(checkLink))
        {
            return (false, null);
        }

        allReadyCheckedLinks.Add(checkLink);

        if (checkLink.IsReady() == false)
        {
            return (false, null);
        }

        if (checkLink.IsAnyAnyLink() == false && checkLink.IsReadyToTransfer(checkLink.LinkStuffType))
        {
            return (true, checkLink.LinkStuffType);
        }

        // Continues from the node this link enters, walking that node's outgoing links.
        foreach (BasePin inputPin in checkLink.InPin.BaseNode.PinsList.Where(pin => pin.Config.PinType == PinType.Out && pin.Links.Count > 0))
        {
            foreach (BaseLink inputPinLink in inputPin.Links)
            {
                if (inputPinLink.IsAnyAnyLink() == true)
                {
                    (bool isReady, StuffType linkStuffType) entity = IsAvailableAnyAnyTransfer(inputPinLink, ref allReadyCheckedLinks);

                    if (entity.isReady == true)
                    {
                        return (true, entity.linkStuffType);
                    }
                }

                if (inputPinLink.IsReady() == true && inputPinLink.IsAnyAnyLink() == true &&
                    DataManager.Constructions.Storages.Contains(inputPinLink.InPin.BaseNode.Construction.Config))
                {
                    return (true, DataManager.StuffTypes.Any);
                }

                if (inputPinLink.IsAnyAnyLink() == false && inputPinLink.IsReadyToTransfer(inputPinLink.LinkStuffType))
                {
                    return (true, inputPinLink.LinkStuffType);
                }
            }
        }

        return (false, null);
    }

    /// <summary>
    /// Передает сырьё на другой узел
    /// </summary>
    protected virtual void TransferStuff(StuffType stuff)
    {
        // Sends at most one unit per call. The link callbacks below call this again, so the stock
        // drains one unit per completed transfer.
        if (stuff == DataManager.StuffTypes.Any || !OutcomeStorage.ContainsKey(stuff))
        {
            return;
        }

        if (OutcomeStorage[stuff] <= 0)
        {
            return;
        }

        List<BaseLink> availableLinks = AvailableOutTransferLinks(stuff).Select(i => i.link).ToList();

        if (availableLinks.Count <= 0)
        {
            return;
        }

        // The unit is taken from storage before the send, and TransferAbort gives it back if the
        // transfer is aborted.
        OutcomeStorage[stuff]--;
        Random random = new Random();
        availableLinks[random.Next(availableLinks.Count)].TransferStuff(stuff);

        // Sending freed one slot of output space, so a recipe held back by full storage may now
        // start.
        StartProduction();
    }

    /// <summary>
    /// OnTransferComplete, OnRemoteStorageChange and OnLinksAvailabilityChange all re-run
    /// TransferStuff for the given type, so any change on a link retries the push.
    /// </summary>
    public virtual void OnTransferComplete(BaseLink link, StuffType stuff)
    {
        TransferStuff(stuff);
    }

    public virtual void OnRemoteStorageChange(BaseLink link, StuffType stuff)
    {
        TransferStuff(stuff);
    }

    public virtual void OnLinksAvailabilityChange(BaseLink link, StuffType stuff)
    {
        TransferStuff(stuff);
    }

    /// <summary>
    /// Adds the output clamped to [0, limit], then pushes it out at once. Example: 8 held, 3 added,
    /// limit 10 gives 10, and the extra unit is not kept.
    /// </summary>
    private void EnrollProductionStuff(CostElement costElement)
    {
        int newStorageValue = OutcomeStorage[costElement.Stuff] + costElement.Amount;
        int clampedLimit = GetStorageLimitByStuff(costElement.Stuff);
        OutcomeStorage[costElement.Stuff] = Mathf.Clamp(newStorageValue, 0, clampedLimit);

        TransferStuff(costElement.Stuff);
    }

    /// <summary>
    /// Accepts only types that have an input counter. It adds one unit, sends a Collect quest event
    /// with the stuff and this config, and retries production.
    /// </summary>
    public virtual void OnTransferReceiving(BaseLink link, StuffType stuff)
    {
        if (IncomeStorage.ContainsKey(stuff))
        {
            IncomeStorage[stuff]++;

            _questManager.SendEvent(QuestEventType.Collect, new List<BaseDataSO>{stuff, Config}, Location);

            StartProduction();
            return;
        }

        Debug.LogError($"{nameof(BaseConstruction)}:TransferReceiving> Incorrect stuff type: {stuff}");
    }

    public void OnStorageBuild()
    {
        StartProduction();
    }

    /// <summary>
    /// Takes back a unit from an aborted transfer only if it still fits under the current limit.
    /// Otherwise the unit is not returned.
    /// </summary>
    public virtual void TransferAbort(StuffType stuff)
    {
        if (OutcomeStorage[stuff] + 1 <= GetStorageLimitByStuff(stuff))
        {
            OutcomeStorage[stuff]++;
        }
    }

    /// <summary>
    /// Covers both incoming and outgoing links, so feeders stop sending to this building as well.
    /// </summary>
    private void AbortAllTransfers()
    {
        foreach (BasePin pin in BaseNode.PinsList)
        {
            foreach (BaseLink link in pin.Links)
            {
                link.AbortTransfer();
            }
        }
    }

    /// <summary>
    /// For each link, the construction at its sending end retries its push of that type. This
    /// restarts this building's own outputs and the feeders of its inputs.
    /// </summary>
    private void StartAllTransfers()
    {
        foreach (BasePin pin in BaseNode.PinsList)
        {
            foreach (BaseLink link in pin.Links)
            {
                link.OutPin.BaseNode.Construction.OnRemoteStorageChange(link, link.LinkStuffType);
            }
        }
    }

    /// <summary>
    /// A recipe is ready when all its inputs are null, which includes a recipe with no inputs at
    /// all, or when every input counter covers the required amount.
    /// </summary>
    private List<ProductionRecipe> GetReadyRecipes()
    {
        List<ProductionRecipe> availableRecipes = new List<ProductionRecipe>();

        foreach (ProductionRecipe productionRecipe in Config.Recipes)
        {
            if (productionRecipe.In.All(i => i.Stuff == null))
            {
                availableRecipes.Add(productionRecipe);
            }
            else if (productionRecipe.In.All(costElement => IncomeStorage[costElement.Stuff] >= costElement.Amount))
            {
                availableRecipes.Add(productionRecipe);
            }
        }

        return availableRecipes;
    }

    /// <summary>
    /// Renovation recipes always pass. Any other recipe needs every output to fit: held amount plus
    /// yield must not exceed the limit, using the mirror's storage and limit when redirected.
    /// Example: 7 held, yield 3, limit 10 passes; 8 held fails.
    /// </summary>
    protected virtual List<ProductionRecipe> CutOutOfStorageLimitsRecipes(List<ProductionRecipe> recipes)
    {
        List<ProductionRecipe> validRecipes = new ();

        foreach (ProductionRecipe recipe in recipes)
        {
            if (recipe.IsRenovation == true)
            {
                validRecipes.Add(recipe);
            }
            else if (recipe.Out.All(costElement => ((_outcomeMirror == null ? OutcomeStorage[costElement.Stuff] : _outcomeMirror.OutcomeStorage[costElement.Stuff]) + costElement.Amount <= (_outcomeMirror == null ? GetStorageLimitByStuff(costElement.Stuff) : GetMirrorStorageLimitByStuff(costElement.Stuff)))))
            {
                validRecipes.Add(recipe);
            }
        }

        return validRecipes;
    }

    protected virtual void OnNodeMouseDown(BaseNode baseNode)
    {
        // Storage radii are shown while the node is held, and hidden again on release.
        ShowAllStorageRadius(true);
    }

    protected virtual void OnNodeMouseDrag(BaseNode baseNode)
    {
    }

    /// <summary>
    /// On release, production and every link transfer restart, and maintenance is requested again
    /// after OnNodeChangePos removed the building from the queue.
    /// </summary>
    protected virtual void OnNodeMouseUp(BaseNode baseNode)
    {
        ShowAllStorageRadius(false);
        StartProduction();
        StartAllTransfers();
        _maintenanceManager.RequestMaintenance(this);
    }

    /// <summary>
    /// Moving the node refunds the running recipe's inputs, aborts every transfer on its links, and
    /// drops it from maintenance until release.
    /// </summary>
    protected virtual void OnNodeChangePos(BaseNode baseNode)
    {
        AbortProduction();
        AbortAllTransfers();
        _maintenanceManager.RemoveFromMaintenance(this);
    }

    /// <summary>
    /// After the node snaps back to its last empty spot, production is retried.
    /// </summary>
    protected virtual void OnNodeBackToLastEmptyPositionComplete(BaseNode baseNode)
    {
        StartProduction();
    }

    public virtual void OnNodeConnected(BaseLink link)
    {
        // Игнорим линки которые в вообще не используются в данной конструкции
        if (OutcomeStorage.ContainsKey(link.LinkStuffType))
        {
            TransferStuff(link.LinkStuffType);
        }
    }

    private void ShowAllStorageRadius(bool isShow)
    {
        // Only buildings with a maintenance cost show the storage radii.
        if (Config.MaintenanceCost.Count > 0)
        {
            GraphManager.Instance().ShowAllStorageRadius(isShow);
        }
    }

    /// <summary>
    /// Only colliders on the layer named Weather that carry a BaseWeatherObject count. The effect
    /// is the first one in the config's AvailableEffects whose Weather matches.
    /// </summary>
    private void AddRemoveEffects(bool isNeedAdded, Collider2D other)
    {
        if (LayerMask.LayerToName(other.gameObject.layer) != "Weather")
        {
            return;
        }

        // Получаем компонент BaseWeatherObject из другого объекта
        BaseWeatherObject weatherObject = other.GetComponent<BaseWeatherObject>();

        // Если weatherObject равен null, возвращаемся
        if (weatherObject == null)
        {
            return;
        }

        // Находим эффект по конфигу погоды
        ConstructionEffect effect = Config.AvailableEffects.FirstOrDefault(i => i.Weather == weatherObject.WeatherData);

        // Если пусто, то выходим
        if (effect == null)
        {
            return;
        }

        // The list never holds the same effect twice, but the event below fires even when nothing
        // changed.
        if (isNeedAdded == true && _activeEffects.Contains(effect) == false)
        {
            _activeEffects.Add(effect);
        }
        else if (isNeedAdded == false && _activeEffects.Contains(effect))
        {
            _activeEffects.Remove(effect);
        }

        OnConstructionEffectsChange?.Invoke(_activeEffects);
    }

    /// <summary>
    /// Effective time is base + (1 - efficiency) * 2 * base + base * each effect's speed value.
    /// Example: base 10, efficiency 0.75 and one effect of 0.2 give 10 + 5 + 2 = 17.
    /// </summary>
    public float GetProductionTime(ProductionRecipe recipe)
    {
        float baseProductionTime = Config.GetProductionTime(recipe.IsRenovation);
        float effectsSum = _activeEffects.Sum(effect => baseProductionTime * effect.ProductionSpeedValue);

        return baseProductionTime + (1 - _efficiency) * baseProductionTime * 2 + effectsSum;
    }

    /// <summary>
    /// Only non-zero counters are saved, and a storage dictionary stays null when all its counters
    /// are zero. The running recipe is stored by its output IDs, empty for renovation, plus its
    /// progress. ApplySave matches it back by those outputs. Subclasses add their own fields in
    /// AppendToSaveSchema.
    /// </summary>
    public NodeSaveSchema.ConstructionSchema ToSaveSchema()
    {
        NodeSaveSchema.ConstructionSchema constructionSchema = new NodeSaveSchema.ConstructionSchema();

        foreach ((StuffType stuffType, int amount) in IncomeStorage.Where(income => income.Value != 0))
        {
            constructionSchema.IncomeStorage ??= new Dictionary<string, int>();
            constructionSchema.IncomeStorage.Add(stuffType.ID, amount);
        }

        foreach ((StuffType stuffType, int amount) in OutcomeStorage.Where(outcome => outcome.Value != 0))
        {
            constructionSchema.OutcomeStorage ??= new Dictionary<string, int>();
            constructionSchema.OutcomeStorage.Add(stuffType.ID, amount);
        }

        // The mirror is saved by its node ID, or as an empty string when there is none.
        // ApplyRedirect resolves it.
        constructionSchema.OutcomeMirrorConstruction = _outcomeMirror != null ? _outcomeMirror.BaseNode.ID : string.Empty;

        if (IsProductionActive)
        {
            constructionSchema.ActiveRecipe = new NodeSaveSchema.ConstructionSchema.ActiveRecipeSchema
            {
                OutStuffIDs = _currentProductionRecipe.IsRenovation ? new List<string>() : _currentProductionRecipe.Out.ConvertAll(x => x.Stuff.ID),
                Progress = _productionLerp.Progress,
            };
        }

        constructionSchema.ProductionUptime = ProductionUptime;
        constructionSchema.MaintenanceTimeLeft = MaintenanceTimeLeft.Value;

        if (ProductionStatus == ProductionStatusType.Paused)
        {
            constructionSchema.IsPaused = true;
        }

        constructionSchema = AppendToSaveSchema(constructionSchema);

        return constructionSchema;
    }

    protected virtual NodeSaveSchema.ConstructionSchema AppendToSaveSchema(NodeSaveSchema.ConstructionSchema schema) => schema;

    /// <summary>
    /// Needs Init to have created the storage keys. Saved counters are applied only to keys that
    /// already exist, and any other saved entries are ignored.
    /// </summary>
    public void ApplySave(NodeSaveSchema nodeSaveSchema)
    {
        if (nodeSaveSchema.Construction == null)
        {
            return;
        }

        Location = DataManager.GetLocationByPosition(nodeSaveSchema.Position.X, nodeSaveSchema.Position.Y);

        if (nodeSaveSchema.Construction.IncomeStorage != null)
        {
            foreach ((StuffType stuff, int _) in IncomeStorage.ToList())
            {
                if (nodeSaveSchema.Construction.IncomeStorage.TryGetValue(stuff.ID, out int incomeValue))
                {
                    IncomeStorage[stuff] = incomeValue;
                }
            }
        }

        if (nodeSaveSchema.Construction.OutcomeStorage != null)
        {
            foreach ((StuffType stuff, int _) in OutcomeStorage.ToList())
            {
                if (nodeSaveSchema.Construction.OutcomeStorage.TryGetValue(stuff.ID, out int outcomeValue))
                {
                    OutcomeStorage[stuff] = outcomeValue;
                }
            }
        }

        ProductionUptime = nodeSaveSchema.Construction.ProductionUptime;
        MaintenanceTimeLeft.Value = nodeSaveSchema.Construction.MaintenanceTimeLeft;

        // Restoring Paused goes through SetProductionStatus, which aborts any running recipe and
        // refunds its inputs.
        if (nodeSaveSchema.Construction.IsPaused)
        {
            SetProductionStatus(ProductionStatusType.Paused, ProductionStatusMessageType.Paused);
        }

        AdditionalApplySave(nodeSaveSchema);

        if (nodeSaveSchema.Construction.ActiveRecipe != null)
        {
            // A recipe already running is aborted and refunded before the saved one is rebuilt.
            // The saved inputs are not charged again, because the saved counters already reflect
            // them.
            AbortProduction();

            if (nodeSaveSchema.Construction.ActiveRecipe.OutStuffIDs != null)
            {
                // Recipes are tried in Config order and the first match wins. A renovation recipe
                // matches an empty ID list. A recipe with only Any inputs and outputs becomes a
                // new one-to-one recipe for the first saved ID. A non-renovation recipe matches
                // when every output ID appears in the saved list.
                foreach (ProductionRecipe recipe in Config.Recipes)
                {
                    if (recipe.IsRenovation && nodeSaveSchema.Construction.ActiveRecipe.OutStuffIDs.Count == 0)
                    {
                        _currentProductionRecipe = recipe;
                        break;
                    }

                    if (recipe.In.All(i => i.Stuff == DataManager.StuffTypes.Any))
                    {
                        if (recipe.Out.All(i => i.Stuff == DataManager.StuffTypes.Any))
                        {
                            StuffType stuff = DataManager.GetConfig<StuffType>(nodeSaveSchema.Construction.ActiveRecipe.OutStuffIDs.First());
                            _currentProductionRecipe = new ProductionRecipe();
                            _currentProductionRecipe.In.Add(new CostElement(stuff, 1));
                            _currentProductionRecipe.Out.Add(new CostElement(stuff, 1));
                            break;
                        }
                    }

                    if (recipe.IsRenovation == false)
                    {
                        if (recipe.Out.All(i => nodeSaveSchema.Construction.ActiveRecipe.OutStuffIDs.Contains(i.Stuff.ID)) == false)
                        {
                            continue;
                        }
                    }

                    _currentProductionRecipe = recipe;
                    break;
                }
            }

            // The lerp is rebuilt for the restored recipe and set to the saved progress. Its
            // update callbacks then go on draining maintenance as usual.
            SetupProductionLerp();
            _productionLerp.SetProgress(nodeSaveSchema.Construction.ActiveRecipe.Progress);
        }
    }

    protected virtual void AdditionalApplySave(NodeSaveSchema nodeSaveSchema) { }

    /// <summary>
    /// Resolves the saved mirror node by ID. If no node is found, output stays local. Once a mirror
    /// is set, every replacement in its output storage retries production here, because free space
    /// there decides which recipes can start.
    /// </summary>
    public virtual void ApplyRedirect(NodeSaveSchema nodeSaveSchema)
    {
        BaseNode node = DataManager.GraphData.GetNodeByEntityID(nodeSaveSchema.Construction.OutcomeMirrorConstruction);

        if (node == null)
        {
            return;
        }

        _outcomeMirror = node.Construction;

        _outcomeMirror.OutcomeStorage.ObserveReplace().Subscribe(x =>
        {
            StartProduction();
        }).AddTo(this);
    }
}
