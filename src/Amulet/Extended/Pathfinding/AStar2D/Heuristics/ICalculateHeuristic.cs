/*
 * Distance formulas a pathfinding heuristic can name, and a contract returning an integer cost
 * estimate between two grid cells.
 */
namespace Amulet.Extended.Pathfinding.AStar2D.Heuristics
{
    public enum HeuristicFormula
    {
        Manhattan = 1,
        MaxDXDY = 2,
        DiagonalShortCut = 3,
        Euclidean = 4,
        EuclideanNoSQR = 5,
        Custom1 = 6
    }

    public interface ICalculateHeuristic
    {
        int Calculate(Vector2i source, Vector2i destination);
    }
}
