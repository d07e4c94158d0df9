/*
 * Integer A* estimate that weights diagonal and straight step counts separately.
 */
namespace Amulet.Extended.Pathfinding.AStar2D.Heuristics {
    public class DiagonalShortcut : ICalculateHeuristic {
        public int Calculate(Vector2i source, Vector2i destination) {
            var min_deltaXY = System.Math.Min(System.Math.Abs(source.y - destination.y), System.Math.Abs(source.x - destination.x));
            var delta = System.Math.Abs(source.y - destination.y) + System.Math.Abs(source.x - destination.x);

            var H_DIAGONAL = 2;
            var H_STRAIGHT = 2;

            // With both weights at 2, the result equals twice the Manhattan distance: (0,0) to
            // (3,1) gives min 1 and delta 4, so 4*1+2*(4-2)=8.
            return H_DIAGONAL * 2 * min_deltaXY + H_STRAIGHT * (delta - 2 * min_deltaXY);
        }
    }
}
