// Stand-in for the Unity engine's AnimationCurve and Keyframe: a curve through keys, evaluated as cubic Hermite segments.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Keyframe
	{
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;

		public Keyframe(float time, float value)
		{
			this.time = time;
			this.value = value;
			inTangent = 0f;
			outTangent = 0f;
		}
	}

	[Serializable]
	public class AnimationCurve
	{
		[SerializeField] Keyframe[] m_Curve;

		public AnimationCurve(params Keyframe[] keys)
		{
			m_Curve = keys ?? new Keyframe[0];
			Array.Sort(m_Curve, (a, b) => a.time.CompareTo(b.time));
		}

		public Keyframe this[int index] => m_Curve[index];

		// Clamped outside the keys; between two keys a cubic Hermite spline through their values and tangents.
		public float Evaluate(float time)
		{
			if (m_Curve.Length == 0)
				return 0f;
			if (time <= m_Curve[0].time)
				return m_Curve[0].value;
			var last = m_Curve[m_Curve.Length - 1];
			if (time >= last.time)
				return last.value;
			var i = 1;
			while (m_Curve[i].time < time)
				i++;
			var a = m_Curve[i - 1];
			var b = m_Curve[i];
			var dt = b.time - a.time;
			var t = (time - a.time) / dt;
			var t2 = t * t;
			var t3 = t2 * t;
			return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * dt * a.outTangent
				+ (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * dt * b.inTangent;
		}
	}
}
