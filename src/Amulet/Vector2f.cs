using System;

namespace Amulet {
    /// <summary>
    /// Float 2D vector for world positions; equality compares both coordinates exactly.
    /// </summary>
    public record struct Vector2f(float x, float y) {
        public static Vector2f operator +(Vector2f a, Vector2f b) => new(a.x + b.x, a.y + b.y);
        public static Vector2f operator -(Vector2f a, Vector2f b) => new(a.x - b.x, a.y - b.y);
        public static Vector2f operator *(Vector2f a, float k) => new(a.x * k, a.y * k);

        /// <summary>
        /// The zero vector stays zero.
        /// </summary>
        public Vector2f Normalized() {
            var length = MathF.Sqrt(x * x + y * y);
            return length > 0f ? new Vector2f(x / length, y / length) : this;
        }

        public static float DistanceSquared(Vector2f a, Vector2f b) {
            var dx = a.x - b.x;
            var dy = a.y - b.y;
            return dx * dx + dy * dy;
        }

        public static float Distance(Vector2f a, Vector2f b) => MathF.Sqrt(DistanceSquared(a, b));
    }
}
