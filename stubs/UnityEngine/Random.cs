// Stand-in for the Unity engine's Random: the engine's ranges over a shared generator.
using System;

namespace UnityEngine
{
	public static class Random
	{
		static readonly System.Random Generator = new System.Random();

		/// <summary>
		/// Unlike Unity, maxInclusive is never returned, since NextDouble stays below 1.
		/// </summary>
		public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)Generator.NextDouble() * (maxInclusive - minInclusive);
		public static int Range(int minInclusive, int maxExclusive) => maxExclusive <= minInclusive ? minInclusive : Generator.Next(minInclusive, maxExclusive);

		public static Vector2 insideUnitCircle
		{
			get
			{
				var angle = (float)Generator.NextDouble() * 2f * Mathf.PI;
				var radius = (float)Math.Sqrt(Generator.NextDouble());
				return new Vector2((float)Math.Cos(angle) * radius, (float)Math.Sin(angle) * radius);
			}
		}
	}
}
