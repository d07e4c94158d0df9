/*
 * Stores a width by height grid in one flat array, and reads and writes cells by coordinates or by
 * a Vector2i.
 */
namespace Amulet.Extended.Pathfinding.AStar2D.Collections.MultiDimensional {
    /// <summary>
    /// Width by height cells stored row-major, at index y * Width + x.
    /// </summary>
    public class Grid<T> {
        private readonly T[] _cells;

        public int Width { get; }
        public int Height { get; }

        public Grid(int width, int height) {
            Width = width;
            Height = height;
            _cells = new T[width * height];
        }

        public T this[int x, int y] {
            get => _cells[ConvertRowColumnToIndex(x, y)];
            set => _cells[ConvertRowColumnToIndex(x, y)] = value;
        }

        public T this[Vector2i position] {
            get => this[position.x, position.y];
            set => this[position.x, position.y] = value;
        }

        /// <summary>
        /// With Width 4, cell (1,2) is index 9. x is not checked against Width, so (4,0) reaches
        /// the cell stored for (0,1).
        /// </summary>
        protected int ConvertRowColumnToIndex(int x, int y) => y * Width + x;
    }
}
