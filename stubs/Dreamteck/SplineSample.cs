// Stand-in for Dreamteck Splines: a point evaluated on a spline, and a collection of samples.
using System;
using UnityEngine;

namespace Dreamteck.Splines
{
	public struct SplineSample
	{
		public Vector3 position;
		/// <summary>The spline's normal; splines lie in the 2D plane, so it faces the camera (-z).</summary>
		public Vector3 up;
		/// <summary>The unit direction of travel.</summary>
		public Vector3 forward;
		public float size;
		public double percent;

		public Quaternion rotation => forward == Vector3.zero ? Quaternion.identity : Quaternion.LookRotation(forward, up);
		public Vector3 right => Vector3.Cross(up, forward).normalized;
	}

	public class SampleCollection
	{
		public SplineSample[] samples = new SplineSample[0];

		/// <summary>
		/// Interpolates between the two samples around percent; samples are spread evenly in percent.
		/// </summary>
		public SplineSample Evaluate(double percent)
		{
			if (samples.Length == 0)
			{
				return default;
			}

			var last = samples.Length - 1;
			if (last == 0)
			{
				return samples[0];
			}

			var at = Math.Clamp(percent, 0.0, 1.0) * last;
			var index = Math.Min((int)at, last - 1);

			var a = samples[index];
			var b = samples[index + 1];
			var t = (float)(at - index);
			var forward = Vector3.Lerp(a.forward, b.forward, t).normalized;
			return new SplineSample
			{
				position = Vector3.Lerp(a.position, b.position, t),
				up = a.up,
				forward = forward == Vector3.zero ? a.forward : forward,
				size = a.size + (b.size - a.size) * t,
				percent = Math.Clamp(percent, 0.0, 1.0),
			};
		}
	}
}
