/*
 * Wraps a FastNoiseLite instance seeded once and set to OpenSimplex2, giving two-dimensional noise
 * through the INoiseGenerator contract.
 */
using UnityEngine;

namespace Amulet.Extended.Generation
{
    public class FastNoiseLiteGenerator : INoiseGenerator
    {
        private readonly FastNoiseLite _fastNoiseLite;

        public FastNoiseLiteGenerator(int seed)
        {
            _fastNoiseLite = new FastNoiseLite(seed);
            _fastNoiseLite.SetNoiseType(FastNoiseLite.NoiseType.OpenSimplex2);
        }

        public float Get2D(float x, float y)
        {
            // Maps the library's noise range of -1 to 1 onto 0 to 1, e.g. -1 gives 0, 0 gives 0.5.
            return (1 + _fastNoiseLite.GetNoise(x, y)) / 2;
        }
    }
}
