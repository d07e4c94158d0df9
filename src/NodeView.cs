/*
 * Drives the on-screen look of one graph node: it lays out its sprites, text boxes and icons from
 * the node size, switches between the cursor, under-construction, work and locked visuals, colors
 * them, and animates the production-status icons and the efficiency badge. Init subscribes to the
 * construction's events and OnDestroy removes them. SetGeneratorState with the Cursor state runs
 * the layout, which also fills the progress-bar width and status-icon heights that the event
 * handlers use later. Until then those values stay zero. Status-icon slides share one queue and
 * play one after another.
 */
using System.Collections.Generic;
using Tokyo;
using Tokyo.Math;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using TMPro;
using CALLENEX.Graph;

public class NodeView : MonoBehaviour
{
    /// <summary>
    /// Used both as the sideways inset of the status icons from the footer edges and as how far
    /// above the footer bottom a shown icon sits.
    /// </summary>
    private const float PRODUCTION_STATUS_OFFSET = 0.44f;
    /// <summary>
    /// Equals half of the 0.08 that SetObjectsSize takes off the body width.
    /// </summary>
    private const float BODY_X_OFFSET = 0.04f;
    private const float BODY_Y_OFFSET = 0.09f;
    private const float HEADER_X_OFFSET = 0.1f;
    private const float HEADER_Y_OFFSET = -0.03f;
    private const float HEADER_HEIGHT = 0.6765f;
    private const float FOOTER_X_OFFSET = 0.1f;
    /// <summary>
    /// Negative, so the footer sits below the header; it also shrinks the footer height, which
    /// works out to nodeSize.y - 1.09.
    /// </summary>
    private const float FOOTER_Y_OFFSET = -0.82f;
    private const float FOOTER_HEIGHT_OFFSET = 0.27f;
    private const float TITLE_X_OFFSET = 0.2f;
    private const float TITLE_Y_OFFSET = -0.03f;
    private const float TITLE_HEIGHT = 0.6765f;
    private const float PROGRESSBAR_X_OFFSET = 0.1f;
    private const float PROGRESSBAR_Y_OFFSET = -0.76f;
    private const float TIP_VERTICAL_OFFSET = 0.25f;
    private const float EFFECT_X_RIGHT_OFFSET = 0.45f;
    private const float EFFECT_Y_BOTTOM_OFFSET = 0.45f;

    [SerializeField] private BaseNode _baseNode;

    [Header("Groups")]
    [SerializeField] private List<SpriteRenderer> _bodyRenderers = new List<SpriteRenderer>();
    [SerializeField] private List<SpriteRenderer> _shadowRenderers = new List<SpriteRenderer>();
    [SerializeField] private List<SpriteRenderer> _headerRenderers = new List<SpriteRenderer>();
    [SerializeField] private List<SpriteRenderer> _footerRenderers = new List<SpriteRenderer>();
    [SerializeField] private List<RectTransform> _titleRectTransforms = new List<RectTransform>();
    [SerializeField] private List<Localize> _titleLocalize = new List<Localize>();

    [Header("States")]
    [SerializeField] private GameObject _cursorStateParent;
    [SerializeField] private GameObject _underConstructionStateParent;
    [SerializeField] private GameObject _workStateParent;
    [SerializeField] private GameObject _lockedStateParent;

    [Header("Cursor State")]
    [SerializeField] private SpriteRenderer _cursorBodyRenderer;
    [SerializeField] private Color _cursorBodyColor;
    [SerializeField] private Color _cursorBodyOverlapColor;
    [SerializeField] private Transform _cursorOutOfMaintenanceRadius;
    [SerializeField] private RectTransform _copyTipText;

    [Header("UnderConstruction State")]
    [SerializeField] private RectTransform _underConstructionProgressRTText;
    [SerializeField] private TextMeshPro _underConstructionProgressText;

    [Header("Work State")]
    [SerializeField] private SpriteRenderer _workOverlapObject;
    [SerializeField] private SpriteRenderer _workFooterMaskTransform;
    [SerializeField] private SpriteRenderer _workProgressBarRenderer;
    [SerializeField] private GameObject _workShadowObject;
    [SerializeField] private Transform _workProgressBarTransform;

    [Header("Locked State")]
    [SerializeField] private Transform _lockedIconTransform;

    [Header("Production Status")]
    [SerializeField] private GameObject _productionStatusRoot;
    [SerializeField] private SpriteRenderer _noResourcesProductionStatus;
    [SerializeField] private SpriteRenderer _noMaintenanceProductionStatus;
    [SerializeField] private SpriteRenderer _pauseProductionStatus;

    [Header("Effects")]
    [SerializeField] private SpriteRenderer _effectRain;

    [Header("Efficiency")]
    [SerializeField] private GameObject _efficiencyObject;
    [SerializeField] private SpriteRenderer _efficiencyMask;
    [SerializeField] private TextMeshPro _efficiencyText;

    [Space]
    [SerializeField] private NodeStencilHandler _stencilHandler;

    /// <summary>
    /// Only the head lerp runs. Every lerp behind it is created paused and is resumed when the one
    /// ahead of it ends and leaves the queue.
    /// </summary>
    private readonly Queue<TokyoLerp> _productionStatusAnimationQueue = new Queue<TokyoLerp>();
    /// <summary>
    /// Starts at the enum's default value. The status handler compares against it to skip repeated
    /// statuses and to pick which icon to hide.
    /// </summary>
    private ProductionStatusType _prevProductionStatus;
    /// <summary>
    /// Width the progress bar reaches at progress 1. It is set to the header width in
    /// SetObjectsSize.
    /// </summary>
    private float _progressBarMaxValue;
    /// <summary>
    /// Local y positions of the status icons when hidden below the footer and when shown. Both are
    /// set in SetObjectsSize.
    /// </summary>
    private float _productionStatusHideValue;
    private float _productionStatusShowValue;

    /// <summary>
    /// Keeps SetupTerms from assigning the terms more than once.
    /// </summary>
    private bool _isTermSetup;

    /// <summary>
    /// _efficiencyLerp slides the badge up or down. _oneTimeEfficiencyLerp is a 3-second timer
    /// whose end slides it back down.
    /// </summary>
    private TokyoLerp _efficiencyLerp;
    private TokyoLerp _oneTimeEfficiencyLerp;
    /// <summary>
    /// True only for renovation and resource-zone constructions. Every efficiency method returns
    /// early when it is false.
    /// </summary>
    private bool _isEnableEfficiencyHandle;
    private const float ONE_TIME_SHOW_EFFICIENCY_DELAY = 3f;

    #region InitMethods

    /// <summary>
    /// Subscribes the status, progress and effects handlers plus the position handler, which
    /// OnDestroy removes again. It hides the status root for configs that hide statuses, and
    /// enables the stencil handler's efficiency mode and the badge only for the two efficiency
    /// groups.
    /// </summary>
    public void Init()
    {
        _baseNode.Construction.OnProductionStatusChange += OnConstructionProductionStatusChange;
        _baseNode.Construction.OnProductionProgressChange += OnConstructionProductionProgressChange;
        _baseNode.Construction.OnConstructionEffectsChange += OnConstructionEffectsChange;
        _baseNode.OnNodeChangePos += OnCursorNodeChangePos;

        if (_baseNode.Construction.Config.IsHideProductionStatus)
        {
            _productionStatusRoot.SetActive(false);
        }

        _isEnableEfficiencyHandle = _baseNode.Construction.Config.ConstructionBehaviourGroup is ConstructionBehaviourGroupType.RenovationConstruction or ConstructionBehaviourGroupType.ResourceZonesConstruction;

        _stencilHandler.Init(_isEnableEfficiencyHandle);
        _efficiencyObject.SetActive(_isEnableEfficiencyHandle);
    }

    /// <summary>
    /// Recomputes efficiency for resource-zone constructions each time the node moves.
    /// SetGeneratorState unsubscribes this once the node leaves the Cursor state, so only a node
    /// still following the cursor reacts.
    /// </summary>
    private void OnCursorNodeChangePos(BaseNode obj)
    {
        if (_baseNode.Construction is BaseResourceZonesConstruction)
        {
            var affectConstruction = _baseNode.Construction as BaseResourceZonesConstruction;
            affectConstruction.UpdateEfficiency();
        }
    }

    /// <summary>
    /// Stops every queued status lerp, not just the running head, and both efficiency lerps, so
    /// none of them keeps calling back into this component.
    /// </summary>
    private void OnDestroy()
    {
        _baseNode.Construction.OnProductionStatusChange -= OnConstructionProductionStatusChange;
        _baseNode.Construction.OnProductionProgressChange -= OnConstructionProductionProgressChange;
        _baseNode.Construction.OnConstructionEffectsChange -= OnConstructionEffectsChange;
        _baseNode.OnNodeChangePos -= OnCursorNodeChangePos;

        foreach (var animation in _productionStatusAnimationQueue)
        {
            animation.Stop();
        }

        _efficiencyLerp?.Stop();
        _oneTimeEfficiencyLerp?.Stop();
    }

    /// <summary>
    /// At most one of the four state groups is active, and for Trigger constructions none is.
    /// </summary>
    private void SetVisualParentObject(NodeGeneratorStateType stateType)
    {
        var isTrigger = _baseNode.Construction.Config.ConstructionBehaviourGroup == ConstructionBehaviourGroupType.Trigger;

        _cursorStateParent.SetActive(stateType == NodeGeneratorStateType.Cursor && !isTrigger);
        _underConstructionStateParent.SetActive(stateType == NodeGeneratorStateType.UnderConstruction && !isTrigger);
        _workStateParent.SetActive(stateType == NodeGeneratorStateType.Work && !isTrigger);
        _lockedStateParent.SetActive(stateType == NodeGeneratorStateType.Locked && !isTrigger);
    }

    /// <summary>
    /// The Cursor state lays out and colors the node while keeping each renderer's alpha. The Work
    /// state recolors body and header with the config colors' own alpha. Every other state only
    /// swaps the visible group.
    /// </summary>
    public void SetGeneratorState(NodeGeneratorStateType stateType, ConstructionData config)
    {
        SetVisualParentObject(stateType);

        if (stateType == NodeGeneratorStateType.Cursor)
        {
            SetObjectsSize(config.NodeSize);
            SetColors(config);
        }

        if (stateType == NodeGeneratorStateType.Work)
        {
            SetColors(_bodyRenderers, config.BodyColor, false);
            SetColors(_headerRenderers, config.HeaderColor, false);
        }

        if (stateType != NodeGeneratorStateType.Cursor)
        {
            // Removing a handler that is not subscribed does nothing in C#, so repeated non-Cursor
            // calls are harmless.
            _baseNode.OnNodeChangePos -= OnCursorNodeChangePos;
        }

        // Outside the Cursor state this slides the badge down. ShowEfficiency itself returns early
        // for nodes without efficiency.
        ShowEfficiency(stateType == NodeGeneratorStateType.Cursor && _isEnableEfficiencyHandle);
    }

    /// <summary>
    /// Example with nodeSize (4, 3): the body is (3.92, 2.91), and header and progress-bar width
    /// are 3.82. The footer is (3.82, 1.91). Status icons sit at y -1.47 when shown and -2.91 when
    /// hidden. Most y values are negative, placing parts downward from the node's origin.
    /// </summary>
    private void SetObjectsSize(Vector2 nodeSize)
    {
        foreach (var shadow in _shadowRenderers)
        {
            shadow.size = nodeSize;
        }

        var bodySize = new Vector2(nodeSize.x - 0.08f, nodeSize.y - BODY_Y_OFFSET);
        foreach (var body in _bodyRenderers)
        {
            SetObjectPosition(body.transform, BODY_X_OFFSET);
            body.size = bodySize;
        }

        SetObjectPosition(_cursorOutOfMaintenanceRadius, nodeSize.x / 2, (bodySize.y / 2) * -1);
        // Scales by the aspect ratio, not the absolute size. The normalized (4, 3) is (0.8, 0.6),
        // giving 0.6 × 0.75 = 0.45, and any square node gives about 0.53.
        _cursorOutOfMaintenanceRadius.localScale = Vector3.one * (Mathf.Min(nodeSize.normalized.x, nodeSize.normalized.y) * 0.75f);

        SetObjectPosition(_workOverlapObject.transform, BODY_X_OFFSET);
        _workOverlapObject.size = bodySize;

        // The copy tip is 2 units wider than the body and is placed left of it at x -0.96, just
        // below the body's bottom edge.
        var tipSize = bodySize;
        tipSize.x += 2;
        _copyTipText.sizeDelta = tipSize;
        SetObjectPosition(_copyTipText, -0.96f, (-bodySize.y - TIP_VERTICAL_OFFSET));

        var titleSize = new Vector2(bodySize.x - TITLE_X_OFFSET, TITLE_HEIGHT);
        foreach (var header in _headerRenderers)
        {
            SetObjectPosition(header.transform, HEADER_X_OFFSET, HEADER_Y_OFFSET);
            header.size = titleSize;
        }

        var footerSize = new Vector2(bodySize.x - TITLE_X_OFFSET, nodeSize.y + FOOTER_Y_OFFSET - FOOTER_HEIGHT_OFFSET);
        foreach (var footer in _footerRenderers)
        {
            SetObjectPosition(footer.transform, FOOTER_X_OFFSET, FOOTER_Y_OFFSET);
            footer.size = footerSize;
        }

        _workFooterMaskTransform.size = footerSize;

        // The title text box is 0.3 narrower than the header and starts at x 0.2.
        var titleRtSize = new Vector2(bodySize.x - 0.4f, TITLE_HEIGHT);
        foreach (var rtTitle in _titleRectTransforms)
        {
            SetObjectPosition(rtTitle, TITLE_X_OFFSET, TITLE_Y_OFFSET);
            rtTitle.sizeDelta = titleRtSize;
        }

        SetObjectPosition(_underConstructionProgressRTText, FOOTER_X_OFFSET, FOOTER_Y_OFFSET);
        _underConstructionProgressRTText.sizeDelta = footerSize;

        // Placed at half the footer box's width and minus half its height. It uses the same
        // aspect-based scale as the maintenance icon.
        SetObjectPosition(_lockedIconTransform, _underConstructionProgressRTText.sizeDelta.x / 2, -_underConstructionProgressRTText.sizeDelta.y / 2);
        _lockedIconTransform.localScale = Vector3.one * (Mathf.Min(nodeSize.normalized.x, nodeSize.normalized.y) * 0.75f);

        SetObjectPosition(_workProgressBarTransform, PROGRESSBAR_X_OFFSET, PROGRESSBAR_Y_OFFSET);
        _progressBarMaxValue = titleSize.x;

        // The shown height is exactly 1.44 above the hidden one, the distance each status slide
        // travels.
        _productionStatusShowValue = -footerSize.y + PRODUCTION_STATUS_OFFSET;
        _productionStatusHideValue = -footerSize.y - 1;

        // All icons start hidden. No-maintenance and pause share the same spot on the right, and
        // no-resources sits on the left.
        SetObjectPosition(_noResourcesProductionStatus.transform, PRODUCTION_STATUS_OFFSET, _productionStatusHideValue);
        SetObjectPosition(_noMaintenanceProductionStatus.transform, footerSize.x - PRODUCTION_STATUS_OFFSET, _productionStatusHideValue);
        SetObjectPosition(_pauseProductionStatus.transform, footerSize.x - PRODUCTION_STATUS_OFFSET, _productionStatusHideValue);

        SetObjectPosition(_effectRain.transform, EFFECT_X_RIGHT_OFFSET, -(footerSize.y - EFFECT_Y_BOTTOM_OFFSET));

        _efficiencyMask.size = new Vector2(nodeSize.x - 0.08f, TITLE_HEIGHT);
        SetObjectPosition(_efficiencyMask.transform, BODY_X_OFFSET);

        // x at half the node width and y 0 is the badge's hidden spot, matching what
        // ShowEfficiency targets for a hide.
        SetObjectPosition(_efficiencyObject.transform, nodeSize.x / 2, 0);
    }

    /// <summary>
    /// Overwrites only x and y, keeping the local z.
    /// </summary>
    private void SetObjectPosition(Transform objTransform, float x = 0f, float y = 0f)
    {
        var position = objTransform.localPosition;
        position.x = x;
        position.y = y;
        objTransform.localPosition = position;
    }

    /// <summary>
    /// RectTransform derives from Transform, so RectTransform arguments bind to this overload. Its
    /// body is identical.
    /// </summary>
    private void SetObjectPosition(RectTransform objTransform, float x = 0f, float y = 0f)
    {
        var position = objTransform.localPosition;
        position.x = x;
        position.y = y;
        objTransform.localPosition = position;
    }

    #endregion

    #region ColorMethods

    /// <summary>
    /// Gives every title Localize component the config's localization term and enables it, then
    /// locks further calls.
    /// </summary>
    public void SetupTerms()
    {
        if (_isTermSetup)
        {
            return;
        }

        foreach (var localize in _titleLocalize)
        {
            localize.Term = _baseNode.Construction.Config.LocTerm();
            localize.enabled = true;
        }

        _isTermSetup = true;
    }

    /// <summary>
    /// Status icons get the body color at 0.25 alpha, and the efficiency text gets the body color
    /// with its full alpha.
    /// </summary>
    private void SetColors(ConstructionData config)
    {
        SetColors(_bodyRenderers, config.BodyColor, true);
        SetColors(_headerRenderers, config.HeaderColor, true);

        var productionTipStatusColor = config.BodyColor;
        productionTipStatusColor.a = 0.25f;
        _noMaintenanceProductionStatus.color = productionTipStatusColor;
        _noResourcesProductionStatus.color = productionTipStatusColor;
        _pauseProductionStatus.color = productionTipStatusColor;

        _efficiencyText.color = config.BodyColor;
    }

    /// <summary>
    /// With isSaveAlpha each renderer keeps its current alpha and only takes the new RGB. Without
    /// it the given color's alpha replaces it.
    /// </summary>
    private void SetColors(List<SpriteRenderer> renderers, Color color, bool isSaveAlpha)
    {
        foreach (var renderer in renderers)
        {
            var newColor = color;

            if (isSaveAlpha)
            {
                newColor.a = renderer.color.a;
            }

            renderer.color = newColor;
        }
    }

    public void SetCursorOverlapState(bool isOverlap)
    {
        _cursorBodyRenderer.color = isOverlap ? _cursorBodyOverlapColor : _cursorBodyColor;
    }

    #endregion

    #region States

    /// <summary>
    /// For example 42 becomes "42 %" when the localization flag asks for a space before the suffix,
    /// and "42%" otherwise.
    /// </summary>
    public void UpdateUnderConstructionProgressText(int prg)
    {
        var progressText = LocalizationManager.IsNeedAddSpaceToSuffix ? $"{prg} %" : $"{prg}%";

        _underConstructionProgressText.text = progressText;
    }

    public void SetWorkOverlapState(bool isOverlap)
    {
        _workOverlapObject.gameObject.SetActive(isOverlap);
    }

    public void SetShadow(bool isActive)
    {
        _workShadowObject.SetActive(isActive);
    }

    #endregion

    #region OnChangeMethods

    /// <summary>
    /// The rain effect shows only in the Normal status. This toggle runs before the storage and
    /// gameplay-node return, so those nodes still toggle rain. They never animate icons, and their
    /// stored previous status never changes.
    /// </summary>
    private void OnConstructionProductionStatusChange(ProductionStatusType productionStatus)
    {
        if (_prevProductionStatus == productionStatus)
        {
            return;
        }

        _effectRain.gameObject.SetActive(productionStatus == ProductionStatusType.Normal);

        if (DataManager.Constructions.Storages.Contains(_baseNode.Construction.Config) || _baseNode.Construction.Config.IsGameplayNode)
        {
            return;
        }

        // Leaving Normal slides the new icon up, and returning to Normal slides the old one down.
        // Switching between two non-Normal statuses queues the old icon down and then the new one
        // up, so they play in that order. Normal to Normal never gets here because of the equality
        // check.
        if (_prevProductionStatus != ProductionStatusType.Normal && productionStatus == ProductionStatusType.Normal)
        {
            ShowProductionStatus(GetTransform(_prevProductionStatus), _productionStatusHideValue);
        }
        else if (_prevProductionStatus != ProductionStatusType.Normal && productionStatus != ProductionStatusType.Normal)
        {
            ShowProductionStatus(GetTransform(_prevProductionStatus), _productionStatusHideValue);
            ShowProductionStatus(GetTransform(productionStatus), _productionStatusShowValue);
        }
        else if (_prevProductionStatus == ProductionStatusType.Normal)
        {
            ShowProductionStatus(GetTransform(productionStatus), _productionStatusShowValue);
        }

        _prevProductionStatus = productionStatus;
    }

    /// <summary>
    /// The last effect's color wins. An empty list leaves black with zero alpha, making the rain
    /// sprite invisible.
    /// </summary>
    private void OnConstructionEffectsChange(List<ConstructionEffect> effects)
    {
        var color = Color.black;
        color.a = 0;

        foreach (var effect in effects)
        {
            color = effect.Color;
        }

        _effectRain.color = color;
    }

    /// <summary>
    /// Updates from another location are skipped unless the progress is about zero, so a reset
    /// still reaches nodes off screen. Progress 0 to 1 maps to width 0 to the max; with a max of
    /// 3.82, 0.5 gives 1.91.
    /// </summary>
    private void OnConstructionProductionProgressChange(ProductionRecipe recipe, float progress)
    {
        if (DataManager.GraphData.CurrentLocation != _baseNode.Construction.Location && !Mathf.Approximately(progress, 0))
        {
            return;
        }

        var progressSizeX = _workProgressBarRenderer.size;
        progressSizeX.x = TokyoMath.Remap(progress, 0f, 1f, 0, _progressBarMaxValue);
        _workProgressBarRenderer.size = progressSizeX;
    }

    #endregion

    #region ProductionStatuses

    /// <summary>
    /// Normal and any other unlisted status give null, which ShowProductionStatus ignores.
    /// </summary>
    private Transform GetTransform(ProductionStatusType productionStatus)
    {
        return productionStatus switch
        {
            ProductionStatusType.NoMaintenance => _noMaintenanceProductionStatus.transform,
            ProductionStatusType.NoResources => _noResourcesProductionStatus.transform,
            ProductionStatusType.Paused => _pauseProductionStatus.transform,
            _ => null,
        };
    }

    /// <summary>
    /// Queues an icon slide from its current y to endValue over 0.35 seconds with an overshoot
    /// ease. The start y is read now, when the lerp is queued, not when it begins playing.
    /// </summary>
    private void ShowProductionStatus(Transform target, float endValue)
    {
        if (_baseNode.Construction.Config.IsHideProductionStatus)
        {
            return;
        }

        if (target == null)
        {
            return;
        }

        // The lerp is created without autostart and paused, so only the queue decides when it
        // runs.
        var lerp = new TokyoLerp(start: target.localPosition.y, end: endValue, duration: 0.35f, easeType: EaseType.OvershootEaseOut, autostart: false);
        lerp.Pause();

        lerp.OnLerpUpdate += LerpUpdate;
        lerp.OnLerpEnd += LerpEnd;

        void LerpUpdate(TokyoLerp lrp)
        {
            // The icon may be destroyed before a queued slide plays.
            if (target == null)
            {
                return;
            }

            var newPosition = (Vector2)target.localPosition;
            newPosition.y = lrp.Value;
            target.localPosition = newPosition;
        }

        void LerpEnd(TokyoLerp _)
        {
            // The ending lerp is always the head, because only the head is ever resumed.
            _productionStatusAnimationQueue.Dequeue();
            PlayNextProductionStatusAnimationSequence();
        }

        _productionStatusAnimationQueue.Enqueue(lerp);
        // The head plays until its end dequeues it, so only a lerp queued behind none starts here.
        if (_productionStatusAnimationQueue.Count == 1)
        {
            PlayNextProductionStatusAnimationSequence();
        }
    }

    /// <summary>
    /// Resumes the current head, or does nothing when the queue is empty.
    /// </summary>
    private void PlayNextProductionStatusAnimationSequence()
    {
        if (_productionStatusAnimationQueue.Count == 0)
        {
            return;
        }

        _productionStatusAnimationQueue.Peek().Resume();
    }

    #endregion

    #region Icons

    public void ShowOutOfMaintenanceRadiusStatusIcon(bool isShow)
    {
        _cursorOutOfMaintenanceRadius.gameObject.SetActive(isShow);
    }

    #endregion

    #region Efficiency

    /// <summary>
    /// Stops both lerps, so a direct call also cancels a pending one-time auto-hide. It then slides
    /// the badge from its current y to 0.5 to show or 0 to hide, using the new lerp's value as the
    /// blend factor.
    /// </summary>
    public void ShowEfficiency(bool isShow, bool isInstant = false)
    {
        if (!_isEnableEfficiencyHandle)
        {
            return;
        }


        _efficiencyLerp?.Stop();
        _oneTimeEfficiencyLerp?.Stop();

        // currentY is captured at the call, so an interrupted slide continues from where it
        // stopped instead of jumping.
        var targetX = _baseNode.Construction.Config.NodeSize.x / 2;
        var currentY = _efficiencyObject.transform.localPosition.y;
        var targetY = isShow ? 0.5f : 0f;
        // An instant change runs the lerp with zero duration, so it lands on the next frame.
        var duration = isInstant ? 0f : 0.25f;

        _efficiencyLerp = new TokyoLerp(duration, EaseType.EaseOutExpo, autostart: true);
        _efficiencyLerp.OnLerpUpdate += LerpHandle;

        void LerpHandle(TokyoLerp lrp)
        {
            SetObjectPosition(_efficiencyObject.transform, targetX, Mathf.Lerp(currentY, targetY, lrp.Value));
        }
    }

    /// <summary>
    /// Writes the badge text as the percent from NodeHelper's conversion followed by a percent
    /// sign.
    /// </summary>
    public void SetEfficiency(float efficiency)
    {
        if (!_isEnableEfficiencyHandle)
        {
            return;
        }
        var efficiencyPercent = NodeHelper.ConvertEfficiencyToPercent(efficiency);

        _efficiencyText.text = $"{efficiencyPercent}%";
    }

    /// <summary>
    /// While a timer is still running, rewinding it to zero keeps the badge up another 3 seconds.
    /// Otherwise it shows the badge and starts a new timer whose end hides it.
    /// </summary>
    public void OneTimeShowEfficiency()
    {
        if (!_isEnableEfficiencyHandle)
        {
            return;
        }

        if (_oneTimeEfficiencyLerp != null && !_oneTimeEfficiencyLerp.IsEnded)
        {
            _oneTimeEfficiencyLerp.SetProgress(0);
        }
        else
        {
            // ShowEfficiency also stops the timer. The new timer is created only after that call,
            // so it is not stopped straight away.
            _oneTimeEfficiencyLerp?.Stop();
            ShowEfficiency(true);

            _oneTimeEfficiencyLerp = new TokyoLerp(ONE_TIME_SHOW_EFFICIENCY_DELAY, autostart: true);
            _oneTimeEfficiencyLerp.OnLerpEnd += OneTimeEfficiencyShowLerpEnd;
        }
    }

    private void OneTimeEfficiencyShowLerpEnd(TokyoLerp _)
    {
        ShowEfficiency(false);
    }

    #endregion
}
