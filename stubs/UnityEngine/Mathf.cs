// Stand-in for the Unity engine's Mathf: float math helpers and gradient noise.
using System;

namespace UnityEngine
{
	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;
		public static readonly float Epsilon = float.Epsilon;

		public static float Sin(float f) => (float)Math.Sin(f);
		public static float Cos(float f) => (float)Math.Cos(f);
		public static float Sqrt(float f) => (float)Math.Sqrt(f);
		public static float Pow(float f, float p) => (float)Math.Pow(f, p);
		public static float Abs(float f) => Math.Abs(f);
		public static int Abs(int value) => Math.Abs(value);
		public static float Min(float a, float b) => a < b ? a : b;
		public static int Min(int a, int b) => a < b ? a : b;
		public static float Max(float a, float b) => a > b ? a : b;
		public static int Max(int a, int b) => a > b ? a : b;
		public static float Sign(float f) => f >= 0f ? 1f : -1f;
		public static float Floor(float f) => (float)Math.Floor(f);
		public static float Ceil(float f) => (float)Math.Ceiling(f);
		public static float Round(float f) => (float)Math.Round(f);
		public static int FloorToInt(float f) => (int)Math.Floor(f);
		public static int CeilToInt(float f) => (int)Math.Ceiling(f);
		public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
		public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;
		public static float Clamp01(float value) => value < 0f ? 0f : value > 1f ? 1f : value;
		public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
		public static float LerpUnclamped(float a, float b, float t) => a + (b - a) * t;
		public static float InverseLerp(float a, float b, float value) => a != b ? Clamp01((value - a) / (b - a)) : 0f;
		public static bool Approximately(float a, float b) => Abs(b - a) < Max(1E-06f * Max(Abs(a), Abs(b)), Epsilon * 8f);

		// Gradient noise on a 2D lattice, in [0, 1] as the engine's.
		public static float PerlinNoise(float x, float y)
		{
			var xi = (int)Math.Floor(x) & 255;
			var yi = (int)Math.Floor(y) & 255;
			var xf = x - (float)Math.Floor(x);
			var yf = y - (float)Math.Floor(y);
			var u = Fade(xf);
			var v = Fade(yf);
			int aa = Perm[Perm[xi] + yi], ab = Perm[Perm[xi] + yi + 1], ba = Perm[Perm[xi + 1] + yi], bb = Perm[Perm[xi + 1] + yi + 1];
			var x1 = LerpUnclamped(Grad(aa, xf, yf), Grad(ba, xf - 1f, yf), u);
			var x2 = LerpUnclamped(Grad(ab, xf, yf - 1f), Grad(bb, xf - 1f, yf - 1f), u);
			// The clamp keeps the result within [0, 1], while Unity's noise may fall slightly
			// outside that range; built on its own shuffled lattice, this noise need not give
			// Unity's value at the same point.
			return Clamp01((LerpUnclamped(x1, x2, v) + 1f) * 0.5f);
		}

		public static float PerlinNoise1D(float x) => PerlinNoise(x, 0.5f);

		static float Fade(float t) => t * t * t * (t * (t * 6f - 15f) + 10f);

		static float Grad(int hash, float x, float y) => (hash & 3) switch { 0 => x + y, 1 => -x + y, 2 => x - y, _ => -x - y };

		static readonly int[] Perm = BuildPermutation();

		static int[] BuildPermutation()
		{
			var basis = new int[256];
			for (var i = 0; i < 256; i++)
				basis[i] = i;
			var rng = new System.Random(0);
			for (var i = 255; i > 0; i--)
			{
				var j = rng.Next(i + 1);
				(basis[i], basis[j]) = (basis[j], basis[i]);
			}
			var p = new int[512];
			for (var i = 0; i < 512; i++)
				p[i] = basis[i & 255];
			return p;
		}
	}
}
