// Stand-in for the FastNoiseLite noise library: seeded 2D gradient noise (OpenSimplex2 and Perlin) with fractal octaves.
using System;

public class FastNoiseLite
{
	public enum NoiseType
	{
		OpenSimplex2,
		Perlin
	}

	private const double FractalGain = 0.5;
	private const double MinWeight = 1e-7;
	private const double Skew = 0.36602540378443865; // (sqrt(3) - 1) / 2
	private const double Unskew = 0.21132486540518713; // (3 - sqrt(3)) / 6

	private readonly int _seed;
	private NoiseType _noiseType = NoiseType.OpenSimplex2;
	private float _frequency = 0.01f;
	private int _octaves = 1;
	private float _lacunarity = 2f;

	public FastNoiseLite(int seed)
	{
		_seed = seed;
	}

	public void SetNoiseType(NoiseType noiseType) => _noiseType = noiseType;

	public void SetFrequency(float frequency) => _frequency = frequency;

	public void SetFractalOctaves(int octaves) => _octaves = octaves;

	public void SetFractalLacunarity(float lacunarity) => _lacunarity = lacunarity;

	/// <summary>
	/// About -1..1. With more than one octave, each octave samples at lacunarity times the
	/// frequency with half the weight and its own seed, and the sum is scaled back into -1..1.
	/// Coordinates are doubles so that many octaves can't overflow them; octaves whose weight is
	/// below a float's precision change nothing and are not sampled.
	/// </summary>
	public float GetNoise(float x, float y)
	{
		double sum = 0, weight = 1, weights = 0, frequency = _frequency;
		for (int octave = 0; octave < Math.Max(1, _octaves) && weight > MinWeight; octave++)
		{
			int seed = _seed + octave;
			double noise = _noiseType == NoiseType.Perlin
				? Perlin(seed, x * frequency, y * frequency)
				: Simplex(seed, x * frequency, y * frequency);
			sum += noise * weight;
			weights += weight;
			weight *= FractalGain;
			frequency *= _lacunarity;
		}
		return (float)(sum / weights);
	}

	private static int Hash(int seed, long x, long y)
	{
		unchecked
		{
			int h = seed ^ (int)(x * 374761393) ^ (int)(y * 668265263);
			h = (h ^ (h >> 13)) * 1274126177;
			return h ^ (h >> 16);
		}
	}

	private static readonly double[] Gradients = { 1, 0, 0.7071067811865476, 0.7071067811865476, 0, 1, -0.7071067811865476, 0.7071067811865476, -1, 0, -0.7071067811865476, -0.7071067811865476, 0, -1, 0.7071067811865476, -0.7071067811865476 };

	// The dot product of one of eight unit gradients, picked by the lattice point's hash, with the offset.
	private static double Gradient(int seed, long x, long y, double dx, double dy)
	{
		int g = (Hash(seed, x, y) & 7) * 2;
		return Gradients[g] * dx + Gradients[g + 1] * dy;
	}

	private static double Fade(double t) => t * t * t * (t * (t * 6 - 15) + 10);

	private static double Lerp(double a, double b, double t) => a + (b - a) * t;

	private static double Perlin(int seed, double x, double y)
	{
		double fx = Math.Floor(x), fy = Math.Floor(y);
		long x0 = (long)fx, y0 = (long)fy;
		double dx = x - fx, dy = y - fy;
		double bottom = Lerp(Gradient(seed, x0, y0, dx, dy), Gradient(seed, x0 + 1, y0, dx - 1, dy), Fade(dx));
		double top = Lerp(Gradient(seed, x0, y0 + 1, dx, dy - 1), Gradient(seed, x0 + 1, y0 + 1, dx - 1, dy - 1), Fade(dx));
		return Math.Sqrt(2) * Lerp(bottom, top, Fade(dy));
	}

	// Simplex noise on a triangular lattice: each of the three corners of the point's triangle adds
	// its gradient's dot product, faded out by distance.
	private static double Simplex(int seed, double x, double y)
	{
		double s = (x + y) * Skew;
		double fi = Math.Floor(x + s), fj = Math.Floor(y + s);
		long i = (long)fi, j = (long)fj;
		double t = (fi + fj) * Unskew;
		double x0 = x - (fi - t), y0 = y - (fj - t);
		long i1 = x0 > y0 ? 1 : 0, j1 = 1 - i1;
		return Corner(seed, i, j, x0, y0)
			+ Corner(seed, i + i1, j + j1, x0 - i1 + Unskew, y0 - j1 + Unskew)
			+ Corner(seed, i + 1, j + 1, x0 - 1 + 2 * Unskew, y0 - 1 + 2 * Unskew);
	}

	private static double Corner(int seed, long i, long j, double dx, double dy)
	{
		double falloff = 0.5 - dx * dx - dy * dy;
		return falloff <= 0 ? 0 : 99.2 * falloff * falloff * falloff * falloff * Gradient(seed, i, j, dx, dy);
	}
}
