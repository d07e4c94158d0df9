/*
 * Checks the island generator on a 32 by 32 grid: the tile map from Generate must equal the raw
 * heights from GenerateRaw cut at 0.5, and equal seeds must give equal maps while different seeds
 * give different ones.
 */
namespace AmuletTests;

using System.Linq;
using Amulet.Extended.Generation;
using Xunit;

public class IslandTests
{
	private static IslandGenerator Generator(int seed) => new(new IslandGeneratorSettings
	{
		GridSizeX = 32, GridSizeY = 32, IslandSizeX = 32, IslandSizeY = 32, Seed = seed,
		NoiseGenerator = new FastNoiseLiteGenerator(seed),
	});

	private static int[] Map(int seed)
	{
		var grid = new int[32 * 32];
		Generator(seed).Generate(ref grid);
		return grid;
	}

	[Fact]
	public void IslandMapsHaveLandInTheMiddleWaterAtTheEdgeAndFollowTheSeed()
	{
		var map = Map(42);
		var heights = new float[32 * 32];
		var (min, max) = Generator(42).GenerateRaw(ref heights);

		// Index 16 * 32 + 16 is the centre tile, x 16 and y 16 in row-major order, and index 0 is
		// a corner tile.
		Assert.Equal(1, map[16 * 32 + 16]);
		Assert.Equal(0, map[0]);
		Assert.InRange(map.Count(tile => tile == 1), 100, 900);
		Assert.Equal(map, Map(42));
		Assert.NotEqual(map, Map(3));
		Assert.Equal(heights.Select(h => h >= 0.5f ? 1 : 0), map);
		Assert.True(min < 0 && max > 0.5f);
	}
}
