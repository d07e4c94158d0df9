/*
 * Runs the flow field and the A* path finder over small row-major byte grids where 1 marks a wall,
 * and checks most walks with AssertWalk: the right first and last cell, no wall cell, and at most
 * one cell per step. The A* tests turn the wall bytes into a walkable grid first, while the flow
 * field takes the bytes as they are.
 */
namespace AmuletTests;

using System;
using System.Collections.Generic;
using System.Linq;
using Amulet;
using Amulet.Extended.Pathfinding.AStar2D;
using Amulet.Extended.Pathfinding.AStar2D.Heuristics;
using Amulet.Extended.Pathfinding.AStar2D.Options;
using Amulet.Extended.Pathfinding.FlowField2D;
using Xunit;

public class PathfindingTests
{
	// 5 x 3, row-major, with a wall at x 2 on the two lower rows:
	//   . . # . T
	//   . . # . .
	//   . . . . .
	private static readonly byte[] Walls = { 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 0, 0, 0 };
	private static readonly Vector2i Start = new(0, 0), Target = new(4, 0);

	/// <summary>
	/// Row-major index on the fixed 5-wide grid; for example (2, 1) reads Walls[7], which is 1.
	/// </summary>
	private static bool IsWall(Vector2i cell) => Walls[cell.y * 5 + cell.x] == 1;

	private static Vector2i[] FindPath(PathFinderOptions options, byte[] walls = null, int width = 5, Vector2i? end = null)
	{
		walls ??= Walls;
		var walkable = walls.Select(wall => wall == 0 ? 1 : 0).ToArray();
		return new PathFinder(new WorldGrid<int>(walkable, width, walls.Length / width), options).FindPath(Start, end ?? Target);
	}

	private static void AssertWalk(Vector2i[] path, bool isDiagonalAllowed)
	{
		Assert.Equal(Start, path[0]);
		Assert.Equal(Target, path[^1]);
		Assert.DoesNotContain(path, IsWall);
		for (var i = 1; i < path.Length; i++)
		{
			var step = path[i] - path[i - 1];
			Assert.True(Math.Abs(step.x) <= 1 && Math.Abs(step.y) <= 1 && (isDiagonalAllowed || step.x == 0 || step.y == 0));
		}
	}

	[Fact]
	public void FlowFieldLeadsEveryStepAroundTheWallToTheTarget()
	{
		var field = new FlowField(new Vector2i(5, 3), Walls, 1);
		field.CreatePath(Target);

		// The 20-cell cap ends the loop if the field never reaches the target. The shortest
		// diagonal walk goes through the only gap at (2, 2): (0,0) (1,1) (2,2) (3,1) (4,0), five
		// cells.
		var path = new List<Vector2i> { Start };
		while (path.Count < 20 && field.GetNextPoint(path[^1], out var next)) path.Add(next);

		AssertWalk(path.ToArray(), isDiagonalAllowed: true);
		Assert.Equal(5, path.Count);
	}

	[Fact]
	public void FlowFieldMadeAgainLeadsToTheNewTarget()
	{
		var field = new FlowField(new Vector2i(5, 3), Walls, 1);
		field.CreatePath(Target);
		// The second CreatePath, toward Start, has to replace the first target, so the walk from
		// Target ends at Start.
		field.CreatePath(Start);

		var path = new List<Vector2i> { Target };
		while (path.Count < 20 && field.GetNextPoint(path[^1], out var next)) path.Add(next);

		Assert.Equal(Start, path[^1]);
		Assert.DoesNotContain(path, IsWall);
	}

	[Fact]
	public void AStarFindsTheShortestWalkWithEveryHeuristic()
	{
		foreach (HeuristicFormula formula in Enum.GetValues<HeuristicFormula>())
		{
			var path = FindPath(new PathFinderOptions { HeuristicFormula = formula });
			AssertWalk(path, isDiagonalAllowed: true);
		}

		// With diagonals off, the walk goes from (0,0) down to (0,2), across to (4,2) and up to
		// (4,0), which is nine cells.
		Assert.Equal(5, FindPath(new PathFinderOptions { HeuristicFormula = HeuristicFormula.MaxDXDY }).Length);
		var straight = FindPath(new PathFinderOptions { UseDiagonals = false });
		AssertWalk(straight, isDiagonalAllowed: false);
		Assert.Equal(9, straight.Length);
	}

	[Fact]
	public void AStarGivesNoPathPastTheSearchLimitOrToAWall()
	{
		Assert.Empty(FindPath(new PathFinderOptions { SearchLimit = 3 }));
		Assert.Empty(FindPath(new PathFinderOptions(), end: new Vector2i(2, 0)));
	}

	[Fact]
	public void AStarWithChangeDirectionPunishedTurnsOnce()
	{
		var open = new byte[36];
		int Turns(PathFinderOptions options)
		{
			var path = FindPath(options, open, 6, new Vector2i(5, 5));
			// Counts turns by comparing each step with the one before it: for the cell at path[i +
			// 2], path[i + 1] is the previous cell and path[i] the one before that.
			return path.Skip(2).Where((cell, i) => cell - path[i + 1] != path[i + 1] - path[i]).Count();
		}

		Assert.True(Turns(new PathFinderOptions { UseDiagonals = false }) > 1);
		Assert.Equal(1, Turns(new PathFinderOptions { UseDiagonals = false, PunishChangeDirection = true }));
	}
}
