/*
 * Integer A* distance estimate that adds the straight, diagonal and raw axis terms and scales the
 * sum by 2.
 */
namespace Amulet.Extended.Pathfinding.AStar2D.Heuristics {
    public class Custom1 : ICalculateHeuristic {
        public int Calculate(Vector2i source, Vector2i destination) {
            var D = 2;
            var d = new Vector2i(System.Math.Abs(destination.x - source.x), System.Math.Abs(destination.y - source.y));

            var h_diagonal = System.Math.Abs(d.y - d.x);
            var h_straight = System.Math.Abs((d.y + d.x - h_diagonal) / 2);

            // For (0,0) to (3,1): d is (3,1), h_diagonal is 2, h_straight is 1, and the result is
            // 2*(1+2+1+3)=14.
            return D * (h_straight + h_diagonal + d.y + d.x);
        }
    }
}
