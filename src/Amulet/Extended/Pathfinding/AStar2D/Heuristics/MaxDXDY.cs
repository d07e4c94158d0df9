namespace Amulet.Extended.Pathfinding.AStar2D.Heuristics {
    public class MaxDXDY : ICalculateHeuristic {
        public int Calculate(Vector2i source, Vector2i destination) {
            // Two per step along the longer axis, so dx 3 and dy 4 give 8.
            return 2 * System.Math.Max(System.Math.Abs(source.x - destination.x), System.Math.Abs(source.y - destination.y));
        }
    }
}
