/*
 * Builds an island-shaped height map on a row-major grid. Each cell sums several octaves sampled
 * from the settings' INoiseGenerator, offset by the square root of Seed, then subtracts a falloff
 * that grows from the grid center toward the edges. Generate turns each value into a tile ID
 * through the Clip thresholds, while GenerateRaw stores raw values and returns their range.
 * Centers are cached in the constructor, so later changes to the size settings are not picked up.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Amulet.Extended.Generation
{
    public class IslandGenerator
    {
        private readonly IslandGeneratorSettings _settings;
        private readonly float _gridCenterX;
        private readonly float _gridCenterY;
        private readonly float _islandCenterX;
        private readonly float _islandCenterY;

        public IslandGenerator(IslandGeneratorSettings settings)
        {
            _settings = settings;

            // Writes the default into the caller's settings object: values of at least 0.5 become
            // tile 1, everything lower stays 0.
            if (_settings.Clip == null)
            {
                _settings.Clip = new Dictionary<float, int> { { 0.5f, 1 } };
            }

            // Grid halves locate the falloff center; island halves scale distances so a cell one
            // island half-size from the center measures 1.
            _gridCenterX = _settings.GridSizeX / 2f;
            _gridCenterY = _settings.GridSizeY / 2f;
            _islandCenterX = _settings.IslandSizeX / 2f;
            _islandCenterY = _settings.IslandSizeY / 2f;
        }

        /// <summary>
        /// Row-major index, e.g. GridSizeX 10 and cell (3, 2) give 23; the array needs GridSizeX *
        /// GridSizeY elements.
        /// </summary>
        private int PosToID(int x, int y)
        {
            return y * _settings.GridSizeX + x;
        }

        public void Generate(ref int[] grid)
        {
            // Seed 100 gives an offset of 10 added to every sample's x and subtracted from its y,
            // so equal seeds sample the same region.
            float length = (float)Math.Sqrt(_settings.Seed);

            for (int x = 0; x < _settings.GridSizeX; x++)
            {
                for (int y = 0; y < _settings.GridSizeY; y++)
                {
                    var noise = NoiseFunction(x, y, length);
                    grid[PosToID(x, y)] = GetTileIDByThreshold(noise);
                }
            }
        }

        public (float, float) GenerateRaw(ref float[] grid)
        {
            float length = (float)Math.Sqrt(_settings.Seed);

            // Start inverted so the first sample sets both; an empty grid returns (MaxValue,
            // MinValue) unchanged.
            float min = float.MaxValue;
            float max = float.MinValue;

            for (int x = 0; x < _settings.GridSizeX; x++)
            {
                for (int y = 0; y < _settings.GridSizeY; y++)
                {
                    var noise = NoiseFunction(x, y, length);

                    if (noise < min)
                    {
                        min = noise;
                    }

                    if (noise > max)
                    {
                        max = noise;
                    }

                    grid[PosToID(x, y)] = noise;
                }
            }

            return (min, max);
        }

        private int GetTileIDByThreshold(float value)
        {
            // The last matching entry in enumeration order wins, so with ascending keys the
            // highest threshold reached applies; the default Clip maps 0.7 to 1 and 0.3 to 0.
            var result = 0;

            foreach (var clip in _settings.Clip)
            {
                if (value >= clip.Key)
                    result = clip.Value;
            }

            return result;
        }

        private float NoiseFunction(float x, float y, float seedLength)
        {
            float result = 0;
            float scale = _settings.NoiseScale;
            float layer = 1;

            // Each octave halves scale, doubling frequency, and halves its weight; InverseLerp
            // clamps each sample to 0..1, so two octaves sum to at most 1.5.
            for (int j = 0; j < _settings.NoiseOctaves; j++)
            {
                // E.g. GridSizeX 100, x 50, scale 0.05 gives 50 / 5 = 10 plus the offset; the next
                // octave gives 20.
                float perlinX = (x / (scale * _settings.GridSizeX)) + seedLength;
                float perlinY = (y / (scale * _settings.GridSizeY)) - seedLength;

                float noise = _settings.NoiseGenerator.Get2D(perlinX, perlinY);

                result += Mathf.InverseLerp(0f, 1f, noise) / layer;

                scale /= 2f;
                layer *= 2f;
            }

            return result - FallOffMap(x, y);
        }

        private float FallOffMap(float x, float y)
        {
            var gridX = x - _gridCenterX;
            var gridY = y - _gridCenterY;

            var islandX = gridX / _islandCenterX;
            var islandY = gridY / _islandCenterY;

            var fallOff = islandX * islandX + islandY * islandY;
            fallOff *= 0.5f;

            // Equals min(fallOff, 1): 0 at the grid center, 1 once islandX² + islandY² reaches 2;
            // grid 100, island 50, cell (75, 50) gives 0.5.
            return 1f - Math.Max(0f, 1f - fallOff);
        }
    }

    public class IslandGeneratorSettings
    {
        public int IslandSizeX;
        public int IslandSizeY;

        public int GridSizeX;
        public int GridSizeY;

        public int Seed;

        public Dictionary<float, int> Clip;

        public INoiseGenerator NoiseGenerator;

        public float NoiseScale = 0.05f;
        public int NoiseOctaves = 2;
    }
}
