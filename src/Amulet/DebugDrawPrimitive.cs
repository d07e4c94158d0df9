/*
 * Plain data for a debug shape; circles use pos1 and val1.
 */
namespace Amulet
{

    public class DebugDrawPrimitive
    {
        public DebugDrawType DrawType;
        
        public Vector2f pos1;
        public Vector2f pos2;
        public float val1;
    }

}
