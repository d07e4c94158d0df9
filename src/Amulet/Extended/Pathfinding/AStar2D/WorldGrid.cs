/*
 * Grid of A* cells that can be built empty, from a 2D array indexed [x, y], or from a flat array
 * mapped through ConvertRowColumnToIndex.
 */
using System.Collections.Generic;
using Amulet.Extended.Pathfinding.AStar2D.Collections.MultiDimensional;

namespace Amulet.Extended.Pathfinding.AStar2D {
    public class WorldGrid<T> : Grid<T>, IWorldGrid {
        public WorldGrid(int width, int height) : base(width, height) { }

        /// <summary>
        /// Dimension 0 of the array becomes the width (x) and dimension 1 becomes the height (y).
        /// </summary>
        public WorldGrid(T[,] worldArray) : base(worldArray.GetLength(0), worldArray.GetLength(1)) {
            for(var y = 0; y < worldArray.GetLength(1); y++)
                for(var x = 0; x < worldArray.GetLength(0); x++)
                    this[x, y] = worldArray[x, y];
        }
        public WorldGrid(T[] worldArray, int width, int height) : base(width, height) {
            for(var y = 0; y < height; y++)
                for(var x = 0; x < width; x++)
                    this[x, y] = worldArray[ConvertRowColumnToIndex(x, y)];
        }

        public bool CompareWithClose(Vector2i position) {
            // True when the cell equals default(T), for example 0 for int or null for a reference
            // type.
            return EqualityComparer<T>.Default.Equals(this[position], default);
        }
    }
}
