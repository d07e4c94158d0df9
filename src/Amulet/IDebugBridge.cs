/*
 * Contract that draws one DebugDrawPrimitive for debugging purposes.
 */
namespace Amulet
{
    public interface IDebugBridge
    {
        void DrawPrimitive(DebugDrawPrimitive debugDrawPrimitive);
    }
}
