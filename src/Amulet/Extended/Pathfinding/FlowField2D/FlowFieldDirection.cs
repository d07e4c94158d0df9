using System.Collections.Generic;

namespace Amulet.Extended.Pathfinding.FlowField2D {
    /// <summary>
    /// One step on the grid: None stays in place, the others lead to one of the eight neighbours.
    /// </summary>
    public class FlowFieldDirection {
        public readonly Vector2i Vector;

        private FlowFieldDirection(int x, int y) => Vector = new Vector2i(x, y);

        public static implicit operator Vector2i(FlowFieldDirection direction) => direction.Vector;

        public static readonly FlowFieldDirection None = new(0, 0);

        public static readonly List<FlowFieldDirection> CardinalDirections = new() {
            new(0, 1), new(1, 0), new(0, -1), new(-1, 0)
        };

        public static readonly List<FlowFieldDirection> AllDirections = new(CardinalDirections) {
            new(1, 1), new(1, -1), new(-1, -1), new(-1, 1)
        };

        /// <summary>
        /// A vector that is no single step gives None.
        /// </summary>
        public static FlowFieldDirection GetDirectionFromV2I(Vector2i vector) =>
            AllDirections.Find(direction => direction.Vector == vector) ?? None;
    }
}
