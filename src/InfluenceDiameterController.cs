/*
 * Shapes a closed SpriteShape spline into a circle of the construction's influence radius, tints
 * it from the source resource zone, and animates the border material between a normal and a
 * highlighted look. Init must run first: it caches the second renderer material and its starting
 * color, and Highlight does nothing while that material is missing. Each change of highlight state
 * stops any running lerp and starts a new 0.3-long one, whose updates write color, thickness and
 * width into the material.
 */
using Tokyo;
using Tokyo.Math;
using UnityEngine;
using UnityEngine.U2D;

public class InfluenceDiameterController : MonoBehaviour
{
    [SerializeField]
    private SpriteShapeRenderer _sr;

    [SerializeField]
    private SpriteShapeController _sh;

    /// <summary>
    /// Holds the border material and its color as read in Init; that color is the unhighlighted end
    /// of every highlight lerp.
    /// </summary>
    private Material _cachedBorderMaterial;
    private Color _cachedBorderColor;
    private const string BORDER_MATERIAL_COLOR_SHADER_PROPERTY_NAME = "_DottedColor";
    private const string BORDER_MATERIAL_THICKNESS_SHADER_PROPERTY_NAME = "_Thickness";
    private const string BORDER_MATERIAL_WIDTH_SHADER_PROPERTY_NAME = "_Width";

    private TokyoLerp _animationLerp;
    private bool _isHighlighted;

    public void Init(ConstructionData constructionConfig)
    {
        CreateRadius(constructionConfig.InfluenceRadius);
        // Only renderers with at least two materials get a border material; with a single
        // material, highlighting stays disabled.
        if (_sr.materials.Length > 1)
        {
            _cachedBorderMaterial = _sr.materials[1];
            _cachedBorderColor = _cachedBorderMaterial.GetColor(BORDER_MATERIAL_COLOR_SHADER_PROPERTY_NAME);
        }
        ResourceZoneDataSO sourceResourceZone = constructionConfig.SourceResourceZone;
        if(sourceResourceZone != null)
            _sr.color = sourceResourceZone.InfluenceDiameterColor;
    }

    private void CreateRadius(float radius)
    {
        int pointCount = _sh.spline.GetPointCount();

        // Tangent length shrinks as the point count grows: with 4 points and radius 2 it is
        // 0.5522848 / 1 * 2 ≈ 1.10, and with 8 points it halves.
        float cornerTangent = 0.5522848f / (pointCount / 4f) * radius;
        float angle = 2 * Mathf.PI / pointCount;

        Vector2 rotatorValue = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
        Vector2 currentVertex = new Vector2(1, 0);

        // The vertex is rotated before it is stored, so point 0 lands at angle 2π/n; with 4 points
        // and radius 1 the points are (0,1), (-1,0), (0,-1), (1,0).
        for (int i = 0; i < pointCount; i++)
        {
            currentVertex = new Vector2(
                rotatorValue.x * currentVertex.x - rotatorValue.y * currentVertex.y,
                rotatorValue.x * currentVertex.y + rotatorValue.y * currentVertex.x);
            _sh.spline.SetPosition(i, currentVertex * radius);
            // Tangents run along the circle, perpendicular to the unit radius vector, and the
            // right tangent points counterclockwise.
            _sh.spline.SetLeftTangent(i, -Vector2.Perpendicular(currentVertex) * cornerTangent);
            _sh.spline.SetRightTangent(i, Vector2.Perpendicular(currentVertex) * cornerTangent);
        }
    }

    public void Highlight(bool isHighlighted)
    {
        if (_cachedBorderMaterial == null)
            return;
        
        // Skipping a repeated state keeps a running animation from restarting.
        if (_isHighlighted == isHighlighted)
            return;

        SetHighlight(isHighlighted);
        
        _isHighlighted = isHighlighted;
    }
    
    private void SetHighlight(bool isHighlighted)
    {
        var targetColor = _cachedBorderMaterial.GetColor(BORDER_MATERIAL_COLOR_SHADER_PROPERTY_NAME);
            
        _animationLerp?.Stop();
        // Un-highlighting always starts from the fully highlighted end, not from where a stopped
        // lerp left off.
        _animationLerp = isHighlighted
            ? new TokyoLerp(0f, 1f, 0.3f, EaseType.LINEAR, UpdateType.NONE)
            : new TokyoLerp(1f, 0f, 0.3f, EaseType.LINEAR, UpdateType.NONE);

        _animationLerp.OnLerpUpdate += (lrp) =>
        {
            // At lrp.Value 0.5 the alpha is halfway between the cached alpha and 0.5, the
            // thickness is 0.225 and the width is 1.325.
            targetColor = Color.Lerp(_cachedBorderColor, ColorHelper.NegativeNodeColor, lrp.Value);
                
            targetColor.a = Mathf.Lerp(_cachedBorderColor.a, 0.5f, lrp.Value);
            _cachedBorderMaterial.SetColor(BORDER_MATERIAL_COLOR_SHADER_PROPERTY_NAME,targetColor);
            _cachedBorderMaterial.SetFloat(BORDER_MATERIAL_THICKNESS_SHADER_PROPERTY_NAME, Mathf.Lerp(0.2f, 0.25f, lrp.Value));
            _cachedBorderMaterial.SetFloat(BORDER_MATERIAL_WIDTH_SHADER_PROPERTY_NAME, Mathf.Lerp(0.65f, 2f, lrp.Value));
        };
    }
}
