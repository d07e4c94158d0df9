/*
 * Contract exposing grid width and height plus a per-position CompareWithClose check.
 */
namespace Amulet.Extended.Pathfinding.AStar2D
{
    public interface IWorldGrid
    {
        int Height { get; }
        int Width { get; }
        bool CompareWithClose(Vector2i position);
    }
}
