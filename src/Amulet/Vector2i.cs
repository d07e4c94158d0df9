namespace Amulet {
    /// <summary>
    /// Integer 2D vector for grid cells; equality compares both coordinates.
    /// </summary>
    public record struct Vector2i(int x, int y) {
        public static Vector2i operator +(Vector2i a, Vector2i b) => new(a.x + b.x, a.y + b.y);
        public static Vector2i operator -(Vector2i a, Vector2i b) => new(a.x - b.x, a.y - b.y);
    }
}
