namespace Amulet.Extended.Pathfinding.AStar2D.Heuristics {
    public class Manhattan : ICalculateHeuristic {
        public int Calculate(Vector2i source, Vector2i destination) {
            // Two per straight step, so dx 3 and dy 4 give 14.
            return 2 * (System.Math.Abs(source.x - destination.x) + System.Math.Abs(source.y - destination.y));
        }
    }
}
