/*
 * Bends TextMeshPro text along a Dreamteck spline around a SplineFollower's position and fades it
 * near both ends. When enabled, before each render it regenerates the text mesh and places every
 * visible character's quad at its own spline sample and rotation. It then sets vertex alpha and
 * pushes the vertices back. The length given to UpdateLength converts between follower percent and
 * distance. The rotation of the last character placed is exposed.
 */
using Dreamteck.Splines;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TextAlongSpline : MonoBehaviour
{
    private const float HORIZONTAL_OFFSET = 0.3f;
    private const float VERTICAL_OFFSET = 0.2f;
    
    [SerializeField] private SplineComputer _splineComputer;
    [SerializeField] private SplineFollower _splineFollower;
    [SerializeField] private TMP_Text _textComponent;

    private bool _isUpdateEnabled;
    private float _linkLength;
    private Quaternion _latestRotation;
    

    public Quaternion GetLatestRotation() => _latestRotation;

    public void EnableUpdate(bool isEnabled)
    {
        _isUpdateEnabled = isEnabled;
    }
    
    public void UpdateLength(float length)
    {
        // Must be nonzero before updates are enabled, because it divides the character offset when
        // sampling the spline.
        _linkLength = length;
    }

    private void OnWillRenderObject()
    {
        if (!_isUpdateEnabled)
        {
            return;
        }
        
        var color = (Color32)_textComponent.color;
        // Regenerating the mesh restores untransformed vertices, so the per-character transforms
        // below never accumulate across renders.
        _textComponent.ForceMeshUpdate();
        var textInfo = _textComponent.textInfo;
        var numCharacters = textInfo.characterCount;

        if (numCharacters == 0)
        {
            return;
        }
        
        var followerDist = (float) _splineFollower.result.percent * _linkLength;
        // Fades in over the first 2 units and out over the last 2: with length 10 and percent
        // 0.05, distance 0.5 gives visibilityIn 0.25 and visibilityOut 1, so alpha is 63.
        var visibilityIn = Mathf.Clamp(followerDist, 0, 2f) / 2f;
        var visibilityOut = Mathf.Clamp(_linkLength - followerDist, 0, 2f) / 2f;

        for (var i = 0; i < numCharacters; i++)
        {
            if (!textInfo.characterInfo[i].isVisible)
            {
                continue;
            }
            
            var vertexIndex = textInfo.characterInfo[i].vertexIndex;
            var materialIndex = textInfo.characterInfo[i].materialReferenceIndex;
            var sourceVertices = textInfo.meshInfo[materialIndex].vertices;
            var sourceColors = textInfo.meshInfo[materialIndex].colors32;
            
            // Vertices 0 and 2 are opposite corners of the character quad, so their x midpoint
            // with the baseline gives the pivot.
            var charMidBaselinePos = (Vector3)new Vector2((sourceVertices[vertexIndex].x + sourceVertices[vertexIndex + 2].x) / 2, textInfo.characterInfo[i].baseLine);
            // Moving the quad to the origin makes the rotation pivot on the character's baseline
            // midpoint.
            sourceVertices[vertexIndex] -= charMidBaselinePos;
            sourceVertices[vertexIndex + 1] -= charMidBaselinePos;
            sourceVertices[vertexIndex + 2] -= charMidBaselinePos;
            sourceVertices[vertexIndex + 3] -= charMidBaselinePos;

            var matrix = ComputeTransformationMatrix(charMidBaselinePos);
            sourceVertices[vertexIndex] = matrix.MultiplyPoint3x4(sourceVertices[vertexIndex]);
            sourceVertices[vertexIndex + 1] = matrix.MultiplyPoint3x4(sourceVertices[vertexIndex + 1]);
            sourceVertices[vertexIndex + 2] = matrix.MultiplyPoint3x4(sourceVertices[vertexIndex + 2]);
            sourceVertices[vertexIndex + 3] = matrix.MultiplyPoint3x4(sourceVertices[vertexIndex + 3]);

            color.a = (byte)(visibilityIn * visibilityOut * 255f);
            sourceColors[vertexIndex] = color;
            sourceColors[vertexIndex + 1] = color;
            sourceColors[vertexIndex + 2] = color;
            sourceColors[vertexIndex + 3] = color;
        }
        
        _textComponent.UpdateVertexData();
    }

    private Matrix4x4 ComputeTransformationMatrix(Vector3 charMidBaselinePos)
    {
        // Turns the character's x offset into spline percent: with length 10 and x=1.3,
        // normalizedOffset is -0.1, so the character is sampled at percent + 0.1, clamped to 0..1.
        var normalizedOffset = (-charMidBaselinePos.x + HORIZONTAL_OFFSET) / _linkLength;
        var worldOffset = (float) _splineFollower.result.percent - normalizedOffset;

        var pointSample = _splineComputer.Evaluate(Mathf.Clamp01(worldOffset));
        // A fixed Euler correction is applied to the spline rotation; the stored value ends up
        // belonging to the last visible character.
        _latestRotation = pointSample.rotation * Quaternion.Euler(-90, 90, 180);
        
        // Subtracting a negated right vector shifts the point 0.2 along right; it is then
        // converted into local space and z is dropped.
        var position2D = (Vector2)transform.InverseTransformPoint(pointSample.position - -pointSample.right * VERTICAL_OFFSET);
        return Matrix4x4.TRS(new Vector3(position2D.x,position2D.y,0), _latestRotation, Vector3.one);
    }
}
