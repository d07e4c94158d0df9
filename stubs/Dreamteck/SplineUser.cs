// Stand-in for Dreamteck Splines: the components that use a spline (follower, renderers, collider generator).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dreamteck.Splines
{
	/// <summary>
	/// A component working on a spline between clipFrom and clipTo. The mesh and collider builders
	/// below keep their settings only: nothing is drawn and no collider is made.
	/// </summary>
	public class SplineUser : MonoBehaviour
	{
		public SplineComputer spline;
		[SerializeField] private double _clipFrom;
		[SerializeField] private double _clipTo = 1.0;

		public double clipFrom => _clipFrom;
		public double clipTo => _clipTo;

		public void SetClipRange(double from, double to)
		{
			_clipFrom = from;
			_clipTo = to;
		}

		public virtual void Rebuild()
		{
		}

		public virtual void RebuildImmediate()
		{
		}
	}

	public class SplineRenderer : SplineUser
	{
	}

	public class PathGenerator : SplineUser
	{
		public float size = 1f;
		public ColorModifier colorModifier = new ColorModifier();
	}

	public class PolygonColliderGenerator : SplineUser
	{
		public float size = 1f;
		public float offset;
	}

	[Serializable]
	public class ColorModifier
	{
		public ColorKey[] keys = new ColorKey[0];

		public List<ColorKey> GetKeys() => new List<ColorKey>(keys);

		public void SetKeys(List<ColorKey> input) => keys = input.ToArray();
	}

	/// <summary>
	/// A colour over the part start..end (percents) of the path, kept as values.
	/// </summary>
	[Serializable]
	public class ColorKey
	{
		public double start;
		public double end;
		public double centerStart;
		public double centerEnd;
		public Color color;
	}
}
