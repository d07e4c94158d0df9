// Stand-in for Dreamteck Splines: a control point with its two Bezier handles.
using System;
using UnityEngine;

namespace Dreamteck.Splines
{
	[Serializable]
	public struct SplinePoint
	{
		public Vector3 position;
		/// <summary>The handle before the point (towards the previous point).</summary>
		public Vector3 tangent;
		/// <summary>The handle after the point (towards the next point).</summary>
		public Vector3 tangent2;

		/// <summary>
		/// Moves the point and both handles with it.
		/// </summary>
		public void SetPosition(Vector3 pos)
		{
			var delta = pos - position;
			tangent += delta;
			tangent2 += delta;
			position = pos;
		}

		/// <summary>
		/// Each handle is set on its own; the other one is left where it is.
		/// </summary>
		public void SetTangentPosition(Vector3 pos) => tangent = pos;

		public void SetTangent2Position(Vector3 pos) => tangent2 = pos;
	}
}
