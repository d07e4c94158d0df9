// Stand-in for the Unity engine's 2D sprite shape (controller, spline, renderer): the spline's points kept, nothing drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine.U2D
{
	[Serializable]
	public class SplineControlPoint
	{
		public Vector3 position;
		public Vector3 leftTangent;
		public Vector3 rightTangent;
	}

	[Serializable]
	public class Spline
	{
		[SerializeField] private List<SplineControlPoint> m_ControlPoints = new List<SplineControlPoint>();

		public int GetPointCount() => m_ControlPoints.Count;

		// Authors a shape's points, as the editor does for a prefab.
		public void InsertPointAt(int index, Vector3 point) => m_ControlPoints.Insert(index, new SplineControlPoint { position = point });

		public void SetPosition(int index, Vector3 point) => m_ControlPoints[index].position = point;
		public void SetLeftTangent(int index, Vector3 tangent) => m_ControlPoints[index].leftTangent = tangent;
		public void SetRightTangent(int index, Vector3 tangent) => m_ControlPoints[index].rightTangent = tangent;
	}

	public class SpriteShapeController : MonoBehaviour
	{
		[SerializeField] private Spline m_Spline = new Spline();

		public Spline spline => m_Spline;
	}

	public class SpriteShapeRenderer : Renderer
	{
		[SerializeField] private Color m_Color = Color.white;

		public Color color { get => m_Color; set => m_Color = value; }
	}
}
