/*
 * Static helpers for node layout: where a pin sits on a node, and how an efficiency value turns
 * into a whole percent.
 */
using UnityEngine;

namespace CALLENEX.Graph
{
    public static class NodeHelper
    {
        public static Vector2 GetPinNodePosition(PinType pinType, int idx, float nodeWidth, bool withoutOffset = false)
        {
            float     pinOffset = (withoutOffset ? 0 : 0.4f);
            float    px       = pinType == PinType.In?pinOffset:nodeWidth-pinOffset;
            // In-pins sit 0.4 inside x 0 and other pins 0.4 inside nodeWidth. Pins stack one unit
            // apart going down, so index 0 is at y -1.25 and index 2 is at -3.25.
            float    py       = -1.25f -idx;
            
            return new Vector2(px, py);
        }
        
        
        public static int ConvertEfficiencyToPercent(this float efficiency)
        {
            // Clamped first, so 1.5 gives 100, -0.2 gives 0 and 0.999 floors to 99.
            return Mathf.FloorToInt(Mathf.Clamp01(efficiency) * 100f);
        }
    }
}
