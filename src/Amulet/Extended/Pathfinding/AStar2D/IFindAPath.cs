/*
 * Contract for computing a path between two grid cells as points.
 */
namespace Amulet.Extended.Pathfinding.AStar2D
{
    public interface IFindAPath
    {
        Vector2i[] FindPath(Vector2i start, Vector2i end);
    }
}
