/*
 * Draws one link between nodes: a PathGenerator mesh along a SplineComputer, plus a cost label and
 * a drag sprite. Colors and visible spans of the mesh are set through the PathGenerator's color
 * modifier keys, addressed by fixed index. Keys 0 to 2 carry the link color, and keys 1 and 2 also
 * hold the two corner statuses and the clip edges. Key 3 makes a transparent gap at the middle of
 * the path where the cost label sits. ShowCost toggles the label, and UpdateCostPosition places it
 * at the spline midpoint and resizes that gap to fit.
 */
using Dreamteck.Splines;
using I2.Loc;
using CALLENEX.Graph;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LinkView : MonoBehaviour
{
    /// <summary>
    /// Limit on the y component of the midpoint's right direction. Below it the label keeps its
    /// orientation; otherwise it is turned 180 degrees about its local axis.
    /// </summary>
    private const float COST_FLIP_NORMAL_THRESHOLD = -0.05f;

    [Header("Link")]
    [SerializeField]
    protected PathGenerator _renderer;

    [SerializeField]
    private SplineComputer _computer;

    [SerializeField]
    private MeshRenderer _meshRenderer;

    [Header("Cost")]
    [SerializeField]
    private Localize _costTextLocalize;

    [SerializeField]
    private TextMeshPro _costText;

    [Space]
    [SerializeField]
    private SpriteRenderer _dragSpriteRenderer;

    [Header("Materials")]
    [SerializeField]
    private Material _commonMaterial;

    [SerializeField]
    private Material _metroMaterial;

    public void InitMeshRenderer()
    {
        // Uses the same layer name as the non-drag case of SetSortingLayer.
        _meshRenderer.sortingLayerName = "Link";
        _meshRenderer.sortingOrder = 5;
    }

    public void SetLinkBehaviour(LinkBehaviourType linkBehaviourType)
    {
        if (linkBehaviourType == LinkBehaviourType.Train)
        {
            _meshRenderer.material = _metroMaterial;
            return;
        }
        _meshRenderer.material = _commonMaterial;
    }

    public void SetSortingLayer(bool isDrag)
    {
        // Dragged links move to a separate sorting layer; the order within the layer is left
        // unchanged.
        var layerOrderID = isDrag
            ? SortingLayer.NameToID("DragLink")
            : SortingLayer.NameToID("Link");

        _meshRenderer.sortingLayerID = layerOrderID;
    }

    public void SetClipColorModifiers(Vector2 clipRange)
    {
        // Needs at least three keys. Only the inner edges move: key 1 ends at clipRange.x and key
        // 2 starts at clipRange.y, while key 1's start and key 2's end keep their values.
        var colorModifierKeys = _renderer.colorModifier.GetKeys();
        colorModifierKeys[1].end = clipRange.x;
        colorModifierKeys[2].start = clipRange.y;

        _renderer.colorModifier.SetKeys(colorModifierKeys);
    }

    public void SetLinkOverlapColor(bool isOverlap)
    {
        var keys = _renderer.colorModifier.keys;
        var tempColor = isOverlap ? ColorHelper.NegativeNodeColor : ColorHelper.PositiveNodeColor;
        _dragSpriteRenderer.color = tempColor;

        // The drag sprite keeps full alpha; only the mesh keys drop to 0.75 while the link
        // overlaps.
        tempColor.a = isOverlap ? 0.75f : 1f;

        keys[0].color = tempColor;
        keys[1].color = tempColor;
        keys[2].color = tempColor;

        _renderer.colorModifier.keys = keys;
        // Rebuild pushes the new colors into the mesh; the other key setters in this class do not
        // call it.
        _renderer.Rebuild();
    }

    public void SetCornerStatus(PinType pinType, bool hasStorageSpace)
    {
        // In pins tint key 2, and any other pin type tints key 1.
        var colorModifierIndex = pinType == PinType.In
            ? 2
            : 1;

        var keys = _renderer.colorModifier.keys;
        keys[colorModifierIndex].color = hasStorageSpace
            ? ColorHelper.PositiveNodeColor
            : ColorHelper.NegativeNodeColor;

        _renderer.colorModifier.keys = keys;
    }

    public void SetRendererSize(float size)
    {
        _renderer.size = size;
    }

    public void ShowCost(bool isShow, bool isEnough = false)
    {
        // Returns when the label is already in the requested state, so the color changes only on
        // an actual show or hide. The check uses activeInHierarchy, so a label under an inactive
        // parent counts as hidden.
        if (isShow && _costTextLocalize.gameObject.activeInHierarchy)
        {
            return;
        }
        if (!isShow && _costTextLocalize.gameObject.activeInHierarchy == false)
        {
            return;
        }

        _costText.color = isEnough ? ColorHelper.PositiveNodeColor : ColorHelper.NegativeNodeColor;

        _costTextLocalize.gameObject.SetActive(isShow);
        UpdateCostPosition();
    }

    public void SetCostText(string term)
    {
        // Every cost label reads as the localized term followed by " x1".
        _costTextLocalize.TermSuffix = " x1";
        _costTextLocalize.Term = term;
    }

    public void UpdateCostPosition()
    {
        UpdateCostLinkColorOffsets(_costTextLocalize.gameObject.activeInHierarchy);
        if (!_costTextLocalize.gameObject.activeInHierarchy)
        {
            return;
        }

        // Samples the spline at percent 0.5, the same midpoint around which key 3 centers its gap.
        var sample = _computer.Evaluate(0.5);

        var flip = (sample.rotation * Vector3.right).y < COST_FLIP_NORMAL_THRESHOLD ? 0.0f : 180.0f;
        // The fixed Euler offset turns the spline orientation into the label's facing, and the
        // chosen flip picks which side the text reads from.
        var rotation = sample.rotation * Quaternion.Euler(-90, 90, flip);

        _costTextLocalize.transform.SetPositionAndRotation(sample.position, rotation);
    }

    private void UpdateCostLinkColorOffsets(bool isShow)
    {
        if (!isShow)
        {
            var hiddenCostColor = _renderer.colorModifier.keys[3].color;
            hiddenCostColor.a = 1f;
            _renderer.colorModifier.keys[3].color = hiddenCostColor;
            return;
        }

        var pathLength = _computer.CalculateLength();
        var costTextRect = _costText.rectTransform.rect;
        // The gap uses the larger side of the text rect plus 1 unit. Example: a rect 2 wide and 1
        // tall on a path 10 long gives 3 / 10 = 0.3, so key 3 spans 0.35 to 0.65.
        var realCostWidth = (costTextRect.width < costTextRect.height ? costTextRect.height : costTextRect.width) + 1f;
        var costFractionalWidthOfLength = (realCostWidth / pathLength);

        var keys = _renderer.colorModifier.keys;
        var clipColor = _renderer.colorModifier.keys[3].color;
        clipColor.a = 0f;

        keys[3].color = clipColor;
        keys[3].start = 0.5f - costFractionalWidthOfLength / 2;
        keys[3].end = 0.5f + costFractionalWidthOfLength / 2;
        keys[3].centerStart = 0.001f;
        keys[3].centerEnd = 0.999f;

        _renderer.colorModifier.keys = keys;
    }

    public void SetDragSpriteActive(bool isActive, bool isNeedSwap = false)
    {
        // Each value is written only when it differs, so repeated calls avoid needless SetActive
        // calls.
        if (_dragSpriteRenderer.flipX != isNeedSwap)
        {
            _dragSpriteRenderer.flipX = isNeedSwap;
        }
        if (_dragSpriteRenderer.gameObject.activeInHierarchy != isActive)
        {
            _dragSpriteRenderer.gameObject.SetActive(isActive);
        }
    }

    public void SetDragSpritePosition(Vector3 position)
    {
        _dragSpriteRenderer.transform.position = position;
    }
}
