/*
 * Wraps a seeded Perlin noise source behind INoiseGenerator so that every 2D sample comes back in
 * the range 0 to 1.
 */
using Amulet.Extended.Generation;

namespace CALLENEX.Graph
{
    public class GraphMapNoiseGenerator : INoiseGenerator
    {
        private readonly FastNoiseLite _fastNoiseLite;

        public GraphMapNoiseGenerator(int seed)
        {
            _fastNoiseLite = new FastNoiseLite(seed);
            _fastNoiseLite.SetFrequency(0.075f);
            _fastNoiseLite.SetFractalLacunarity(5);
            _fastNoiseLite.SetFractalOctaves(100);
            _fastNoiseLite.SetNoiseType(FastNoiseLite.NoiseType.Perlin);
        }

        public float Get2D(float x, float y)
        {
            float noise = _fastNoiseLite.GetNoise(x, y);
            // GetNoise gives values from -1 to 1. Adding 1 and halving maps -1 to 0, 0 to 0.5 and
            // 1 to 1.
            return (1f + noise) / 2f;
        }
    }
}
