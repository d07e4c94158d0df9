/*
 * Settings for the A* path finder. The defaults are the Manhattan heuristic, diagonals on and a
 * search limit of 2000; PunishChangeDirection starts false.
 */
namespace Amulet.Extended.Pathfinding.AStar2D.Options {
    #region

    using Heuristics;

    #endregion
    public class PathFinderOptions {
        public HeuristicFormula HeuristicFormula { get; set; }
        public bool UseDiagonals { get; set; }
        public bool PunishChangeDirection { get; set; }
        public int SearchLimit { get; set; }

        public PathFinderOptions() {
            HeuristicFormula = HeuristicFormula.Manhattan;
            UseDiagonals = true;
            SearchLimit = 2000;
        }
    }
}
