/*
 * Finds a grid path with A*. Cells are taken from a priority queue ordered by cost so far plus the
 * chosen heuristic, expanded into walkable neighbours, and linked to their cheapest known parent.
 * Once the end cell leaves the queue, BuildPath follows those parent links back to the start.
 */
using System;
using System.Collections.Generic;
using Amulet.Extended.Pathfinding.AStar2D.Heuristics;
using Amulet.Extended.Pathfinding.AStar2D.Options;

namespace Amulet.Extended.Pathfinding.AStar2D {
    /// <summary>
    /// A* over an IWorldGrid, where cells for which CompareWithClose is true are walls. A straight
    /// step costs 2 and a diagonal one 3, on the scale of the heuristics; with
    /// PunishChangeDirection each turn costs 1 more. FindPath gives an empty array when the end
    /// can't be reached or more than SearchLimit cells were closed.
    /// </summary>
    public class PathFinder : IFindAPath {
        /// <summary>
        /// On this scale a diagonal step (3) is cheaper than the two straight steps it replaces
        /// (4).
        /// </summary>
        private const int StraightCost = 2;
        private const int DiagonalCost = 3;
        private const int ChangeDirectionCost = 1;

        private static readonly Vector2i[] StraightSteps = { new(0, 1), new(1, 0), new(0, -1), new(-1, 0) };
        private static readonly Vector2i[] AllSteps = { new(0, 1), new(1, 0), new(0, -1), new(-1, 0), new(1, 1), new(1, -1), new(-1, -1), new(-1, 1) };

        private readonly IWorldGrid _worldGrid;
        private readonly PathFinderOptions _options;
        private readonly ICalculateHeuristic _heuristic;

        public PathFinder(IWorldGrid worldGrid, PathFinderOptions options = null) {
            _worldGrid = worldGrid;
            _options = options ?? new PathFinderOptions();
            // Any formula not listed here, Manhattan included, uses Manhattan.
            _heuristic = _options.HeuristicFormula switch {
                HeuristicFormula.MaxDXDY => new MaxDXDY(),
                HeuristicFormula.DiagonalShortCut => new DiagonalShortcut(),
                HeuristicFormula.Euclidean => new Euclidean(),
                HeuristicFormula.EuclideanNoSQR => new EuclideanNoSQR(),
                HeuristicFormula.Custom1 => new Custom1(),
                _ => new Manhattan()
            };
        }

        public Vector2i[] FindPath(Vector2i start, Vector2i end) {
            var costs = new Dictionary<Vector2i, int> { [start] = 0 };
            var parents = new Dictionary<Vector2i, Vector2i>();
            var closed = new HashSet<Vector2i>();
            var open = new PriorityQueue<Vector2i, int>();
            open.Enqueue(start, _heuristic.Calculate(start, end));

            while (open.TryDequeue(out var cell, out _)) {
                // The end is checked before it is closed, so a start equal to the end yields a
                // one-cell path.
                if (cell == end) return BuildPath(parents, start, end);
                // A cell can be queued more than once; only its first, cheapest visit counts.
                if (!closed.Add(cell)) continue;
                // The limit counts closed cells, so with a limit of 0 the start alone exceeds it
                // and nothing is expanded.
                if (closed.Count > _options.SearchLimit) break;

                foreach (var step in _options.UseDiagonals ? AllSteps : StraightSteps) {
                    var next = cell + step;
                    if (!IsWalkable(next) || closed.Contains(next)) continue;

                    var cost = costs[cell] + (step.x != 0 && step.y != 0 ? DiagonalCost : StraightCost);
                    // The start has no parent, so its first step never pays the turn cost. A step
                    // equal to the last move (cell minus parent) is also free of it.
                    if (_options.PunishChangeDirection && parents.TryGetValue(cell, out var parent) && cell - parent != step)
                        cost += ChangeDirectionCost;

                    // Only a strictly cheaper cost replaces the known one and queues the cell
                    // again.
                    if (costs.TryGetValue(next, out var known) && known <= cost) continue;
                    costs[next] = cost;
                    parents[next] = cell;
                    open.Enqueue(next, cost + _heuristic.Calculate(next, end));
                }
            }

            return Array.Empty<Vector2i>();
        }

        /// <summary>
        /// Cells outside 0..Width-1 and 0..Height-1 count as blocked, so an end off the grid or on
        /// a wall is never queued and the search ends empty unless it equals the start.
        /// </summary>
        private bool IsWalkable(Vector2i cell) =>
            cell.x >= 0 && cell.y >= 0 && cell.x < _worldGrid.Width && cell.y < _worldGrid.Height && !_worldGrid.CompareWithClose(cell);

        private static Vector2i[] BuildPath(Dictionary<Vector2i, Vector2i> parents, Vector2i start, Vector2i end) {
            var path = new List<Vector2i> { end };
            var cell = end;
            // Every queued cell but the start has a parent, so this walk reaches the start, and
            // the path holds both ends.
            while (cell != start) {
                cell = parents[cell];
                path.Add(cell);
            }
            path.Reverse();
            return path.ToArray();
        }
    }
}
