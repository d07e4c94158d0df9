// Stand-in for Dreamteck Splines: the spline itself, with Bezier or linear segments sampled into a polyline.
using System;
using UnityEngine;

namespace Dreamteck.Splines
{
	public static class Spline
	{
		public enum Type
		{
			Bezier,
			Linear,
		}
	}

	/// <summary>
	/// Points are kept in the object's local space. The spline is sampled sampleRate times per
	/// segment at evenly spread percents; Evaluate, Project, lengths and travel all work on that
	/// polyline in world space. Each segment runs from a point through its tangent2, the next
	/// point's tangent, to the next point (Bezier), or straight (Linear).
	/// </summary>
	public class SplineComputer : MonoBehaviour
	{
		public enum Space
		{
			World,
			Local,
		}

		[SerializeField] private SplinePoint[] _points = new SplinePoint[0];
		[SerializeField] private int _sampleRate = 10;
		[SerializeField] private Spline.Type _type = Spline.Type.Bezier;

		// Built from the points when first needed after a change; never copied to a clone.
		private readonly SampleCollection _samples = new SampleCollection();
		[NonSerialized] private bool _isDirty = true;
		[NonSerialized] private Vector3 _builtPosition;
		[NonSerialized] private Quaternion _builtRotation;
		[NonSerialized] private Vector3 _builtScale;

		public int pointCount => _points.Length;

		public int sampleRate
		{
			get => _sampleRate;
			set { _sampleRate = value; _isDirty = true; }
		}

		public Spline.Type type
		{
			get => _type;
			set { _type = value; _isDirty = true; }
		}

		private SplineSample[] Samples
		{
			get
			{
				if (_isDirty || transform.position != _builtPosition || transform.rotation != _builtRotation || transform.lossyScale != _builtScale)
				{
					Build();
				}

				return _samples.samples;
			}
		}

		public SplinePoint GetPoint(int index, Space mode = Space.World)
		{
			return mode == Space.World ? ToWorld(_points[index]) : _points[index];
		}

		public SplinePoint[] GetPoints(Space mode = Space.World)
		{
			var points = (SplinePoint[])_points.Clone();
			if (mode == Space.World)
			{
				for (var i = 0; i < points.Length; i++)
				{
					points[i] = ToWorld(points[i]);
				}
			}

			return points;
		}

		public void SetPoint(int index, SplinePoint point, Space mode = Space.World)
		{
			_points[index] = mode == Space.World ? ToLocal(point) : point;
			_isDirty = true;
		}

		public void SetPoints(SplinePoint[] points, Space mode = Space.World)
		{
			_points = new SplinePoint[points.Length];
			for (var i = 0; i < points.Length; i++)
			{
				_points[i] = mode == Space.World ? ToLocal(points[i]) : points[i];
			}

			_isDirty = true;
		}

		public void RebuildImmediate()
		{
			Build();
		}

		public SplineSample Evaluate(double percent)
		{
			_ = Samples;
			return _samples.Evaluate(percent);
		}

		public void GetSamples(SampleCollection collection)
		{
			collection.samples = (SplineSample[])Samples.Clone();
		}

		/// <summary>
		/// The length of the sampled polyline between the two percents.
		/// </summary>
		public float CalculateLength(double from = 0.0, double to = 1.0)
		{
			var samples = Samples;
			var last = samples.Length - 1;
			var length = 0.0;
			for (var i = 0; i < last; i++)
			{
				// Part of segment i (percents i/last .. (i+1)/last) inside from..to.
				var start = Math.Max(from * last - i, 0.0);
				var end = Math.Min(to * last - i, 1.0);
				if (end > start)
				{
					length += Vector3.Distance(samples[i].position, samples[i + 1].position) * (end - start);
				}
			}

			return (float)length;
		}

		/// <summary>
		/// The point of the spline nearest to the given world point.
		/// </summary>
		public SplineSample Project(Vector3 point)
		{
			var samples = Samples;
			var last = samples.Length - 1;
			if (last <= 0)
			{
				return _samples.Evaluate(0.0);
			}

			var bestPercent = 0.0;
			var bestDistance = float.MaxValue;
			for (var i = 0; i < last; i++)
			{
				var a = samples[i].position;
				var ab = samples[i + 1].position - a;
				var sqr = ab.sqrMagnitude;
				var t = sqr > 0f ? Mathf.Clamp01(Vector3.Dot(point - a, ab) / sqr) : 0f;
				var distance = (a + ab * t - point).sqrMagnitude;
				if (distance < bestDistance)
				{
					bestDistance = distance;
					bestPercent = (i + t) / last;
				}
			}

			return _samples.Evaluate(bestPercent);
		}

		/// <summary>
		/// The percent reached by moving distance forward along the spline from percent from;
		/// 1 when the end is reached.
		/// </summary>
		internal double Travel(double from, float distance)
		{
			var samples = Samples;
			var last = samples.Length - 1;
			var at = Math.Clamp(from, 0.0, 1.0) * last;
			var index = (int)at;
			var fraction = at - index;
			var left = (double)distance;
			while (index < last)
			{
				var segment = Vector3.Distance(samples[index].position, samples[index + 1].position);
				var rest = segment * (1.0 - fraction);
				if (segment > 0f && rest >= left)
				{
					return (index + fraction + left / segment) / last;
				}

				left -= rest;
				index++;
				fraction = 0.0;
			}

			return 1.0;
		}

		private void Build()
		{
			_builtPosition = transform.position;
			_builtRotation = transform.rotation;
			_builtScale = transform.lossyScale;
			_isDirty = false;

			if (_points.Length == 0)
			{
				_samples.samples = new SplineSample[0];
				return;
			}

			var segments = Math.Max(_points.Length - 1, 1);
			var count = _points.Length == 1 ? 1 : segments * Math.Max(_sampleRate, 1) + 1;
			var samples = new SplineSample[count];
			for (var i = 0; i < count; i++)
			{
				var percent = count == 1 ? 0.0 : (double)i / (count - 1);
				samples[i] = new SplineSample
				{
					position = transform.TransformPoint(EvaluateLocal(percent)),
					up = Vector3.back,
					size = 1f,
					percent = percent,
				};
			}

			// Directions from the neighbouring samples; where the curve does not move, the last
			// known direction is kept.
			var previous = Vector3.right;
			for (var i = 0; i < count; i++)
			{
				var forward = (samples[Math.Min(i + 1, count - 1)].position - samples[Math.Max(i - 1, 0)].position).normalized;
				samples[i].forward = forward == Vector3.zero ? previous : forward;
				previous = samples[i].forward;
			}

			_samples.samples = samples;
		}

		private Vector3 EvaluateLocal(double percent)
		{
			if (_points.Length == 1)
			{
				return _points[0].position;
			}

			var segments = _points.Length - 1;
			var at = percent * segments;
			var index = Math.Min((int)at, segments - 1);
			var t = (float)(at - index);
			var a = _points[index];
			var b = _points[index + 1];
			if (_type == Spline.Type.Linear)
			{
				return Vector3.LerpUnclamped(a.position, b.position, t);
			}

			var u = 1f - t;
			return u * u * u * a.position + 3f * u * u * t * a.tangent2 + 3f * u * t * t * b.tangent + t * t * t * b.position;
		}

		private SplinePoint ToWorld(SplinePoint point)
		{
			return new SplinePoint
			{
				position = transform.TransformPoint(point.position),
				tangent = transform.TransformPoint(point.tangent),
				tangent2 = transform.TransformPoint(point.tangent2),
			};
		}

		private SplinePoint ToLocal(SplinePoint point)
		{
			return new SplinePoint
			{
				position = transform.InverseTransformPoint(point.position),
				tangent = transform.InverseTransformPoint(point.tangent),
				tangent2 = transform.InverseTransformPoint(point.tangent2),
			};
		}
	}
}
