/*
 * Per-cell flow field state: a byte step cost where 255 marks an obstacle, the integrated BestCost
 * (65535 until set), and the chosen direction.
 */
namespace Amulet.Extended.Pathfinding.FlowField2D {
    public class FlowFieldTile {
        public Vector2i Position { get; private set; }
        public byte Cost { get; private set; }
        public ushort BestCost { get; private set; }
        public FlowFieldDirection BestDirection { get; private set; }

        public FlowFieldTile(Vector2i position) {
            Position = position;
            Cost = 1;
            BestCost = ushort.MaxValue;
            BestDirection = FlowFieldDirection.None;
        }

        /// <summary>
        /// Saturates at 255: a cost of 250 plus 10 becomes 255, and once at 255, further increases
        /// do nothing.
        /// </summary>
        public void IncCost(int amount) {
            if(Cost == byte.MaxValue)
                return;

            if(Cost + amount >= byte.MaxValue)
                Cost = byte.MaxValue;
            else
                Cost = (byte)(Cost + amount);
        }
        /// <summary>
        /// Unlike IncCost, this does no clamping before the cast to byte.
        /// </summary>
        public void SetCost(int cost) => Cost = (byte)cost;
        public void SetBestCost(int bestCost) => BestCost = (ushort)bestCost;
        public void SetBestDirection(FlowFieldDirection direction) => BestDirection = direction;
    }
}
