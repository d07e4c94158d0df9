/*
 * Kinds of debug shape that can be drawn: line or circle.
 */
namespace Amulet
{
    public enum DebugDrawType
    {
        Line = 0,
        Circle = 1
    }
}
