// Stand-in for Dreamteck Splines: SplineFollower, moving its object along the spline in the frame loop.
using System;
using UnityEngine;

namespace Dreamteck.Splines
{
	/// <summary>
	/// While follow is on, moves forward along the spline at followSpeed world units a second
	/// (scaled time) in Update, stops at the end and raises onEndReached once on arriving there.
	/// Only the position is applied to the transform.
	/// </summary>
	public class SplineFollower : SplineUser
	{
		public bool follow = true;
		public float followSpeed = 1f;

		private SplineSample _result;

		public event Action<double> onEndReached;

		public SplineSample result => _result;

		public double GetPercent() => _result.percent;

		public void SetPercent(double percent)
		{
			_result.percent = Math.Clamp(percent, 0.0, 1.0);
			ApplyMotion();
		}

		public override void RebuildImmediate()
		{
			ApplyMotion();
		}

		private void Update()
		{
			if (!follow || spline == null)
			{
				return;
			}

			var wasAtEnd = _result.percent >= 1.0;
			_result.percent = spline.Travel(_result.percent, followSpeed * Time.deltaTime);
			ApplyMotion();

			if (!wasAtEnd && _result.percent >= 1.0)
			{
				onEndReached?.Invoke(_result.percent);
			}
		}

		private void ApplyMotion()
		{
			if (spline == null || spline.pointCount == 0)
			{
				return;
			}

			_result = spline.Evaluate(_result.percent);
			transform.position = _result.position;
		}
	}
}
