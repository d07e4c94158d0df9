/*
 * Twice the squared distance, with no square root: (0,0) to (3,4) gives 2*25=50.
 */
namespace Amulet.Extended.Pathfinding.AStar2D.Heuristics {
    public class EuclideanNoSQR : ICalculateHeuristic {
        public int Calculate(Vector2i source, Vector2i destination) {
            return (int)(2 * (System.Math.Pow((source.y - destination.y), 2) + System.Math.Pow((source.x - destination.x), 2)));
        }
    }
}
