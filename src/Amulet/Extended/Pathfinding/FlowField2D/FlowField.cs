/*
 * Builds a flow field over a grid. The constructor creates one tile per cell in row-major order
 * and gives obstacle cells the maximum cost. CreatePath resets every tile, then spreads integrated
 * costs outward from the target over cardinal neighbours, then points each tile at its cheapest
 * neighbour. GetNextPoint follows those stored directions one step at a time. Before the first
 * CreatePath, every direction is None.
 */
using System.Collections.Generic;

namespace Amulet.Extended.Pathfinding.FlowField2D {
    public class FlowField {
        private readonly Vector2i _size;
        private readonly FlowFieldTile[] _grid;

        public FlowField(Vector2i size, byte[] map, byte obstacleValue) {
            _size = size;
            _grid = new FlowFieldTile[_size.x * _size.y];

            for(var i = 0; i < _size.x; i++) {
                for(var j = 0; j < _size.y; j++) {
                    // The index is y*width+x, so map must be row-major with width*height entries.
                    int id = ToID(i, j);
                    _grid[id] = new FlowFieldTile(new Vector2i(i, j));

                    // Setup obstacles
                    if(map[id] == obstacleValue)
                        _grid[id].IncCost(byte.MaxValue);
                }
            }
        }

        /// <summary>
        /// Returns false only when the stored direction vector is zero, so the point would not
        /// move.
        /// </summary>
        public bool GetNextPoint(Vector2i currPoint, out Vector2i targetPoint) {
            Vector2i direction = _grid[ToID(currPoint)].BestDirection.Vector;
            targetPoint = currPoint + direction;
            return currPoint != targetPoint;
        }

        /// <summary>
        /// Every tile is reset first so that costs and directions from an earlier target cannot
        /// leak into this one.
        /// </summary>
        public void CreatePath(Vector2i targetPoint) {
            foreach(FlowFieldTile tile in _grid) {
                tile.SetBestCost(ushort.MaxValue);
                tile.SetBestDirection(FlowFieldDirection.None);
            }
            CreateIntegrationField(_grid, _grid[ToID(targetPoint)]);
            CreateFlowField(_grid);
        }

        /// <summary>
        /// On a 10-wide grid, (3,2) maps to 2*10+3=23.
        /// </summary>
        private int ToID(Vector2i point) => point.y * _size.x + point.x;
        private int ToID(int x, int y) => y * _size.x + x;

        private void CreateIntegrationField(FlowFieldTile[] grid, FlowFieldTile destinationTile) {
            // Cost spreads outward over passable cardinal neighbours, and a tile is requeued whenever its
            // total drops, so uneven costs still settle. On open ground the target's neighbours
            // get 1 and the tiles beyond them get 2.
            destinationTile.SetBestCost(0);

            var tilesToCheck = new Queue<FlowFieldTile>();
            tilesToCheck.Enqueue(destinationTile);

            while(tilesToCheck.Count > 0) {
                FlowFieldTile currentTile = tilesToCheck.Dequeue();
                List<FlowFieldTile> neighbourTiles = GetNeighbourTiles(grid, currentTile.Position, FlowFieldDirection.CardinalDirections);

                foreach(FlowFieldTile neighbour in neighbourTiles) {
                    // A Cost of 255 marks an obstacle and stops the spread. Tiles that are never
                    // reached keep a BestCost of 65535.
                    if(neighbour.Cost < byte.MaxValue && neighbour.Cost + currentTile.BestCost < neighbour.BestCost) {
                        neighbour.SetBestCost(neighbour.Cost + currentTile.BestCost);
                        tilesToCheck.Enqueue(neighbour);
                    }
                }
            }
        }

        /// <summary>
        /// Integration uses only cardinal neighbours, but here every entry of AllDirections is
        /// checked. A tile only takes a direction toward a neighbour whose BestCost is strictly
        /// lower, and a later neighbour has to beat the lowest cost found so far. For example, a
        /// tile at 3 with neighbours at 2 and 1 points at the 1. The target, at 0, keeps None.
        /// </summary>
        private void CreateFlowField(FlowFieldTile[] grid) {
            foreach(FlowFieldTile tile in grid) {
                List<FlowFieldTile> neighbours = GetNeighbourTiles(grid, tile.Position, FlowFieldDirection.AllDirections);
                var bestCost = tile.BestCost;

                foreach(FlowFieldTile neighbour in neighbours) {
                    // Obstacle neighbours are skipped so that no tile points into one.
                    if(neighbour.BestCost < bestCost && neighbour.Cost < byte.MaxValue) {
                        bestCost = neighbour.BestCost;
                        tile.SetBestDirection(FlowFieldDirection.GetDirectionFromV2I(neighbour.Position - tile.Position));
                    }
                }
            }
        }

        /// <summary>
        /// Off-grid positions are dropped, so edge and corner tiles get fewer neighbours.
        /// </summary>
        private List<FlowFieldTile> GetNeighbourTiles(FlowFieldTile[] grid, Vector2i nodeIndex, List<FlowFieldDirection> directions) {
            var neighbourTiles = new List<FlowFieldTile>();

            foreach(FlowFieldDirection direction in directions) {
                FlowFieldTile neighbourNode = GetTileAtRelativePos(grid, nodeIndex, direction);

                if(neighbourNode != null)
                    neighbourTiles.Add(neighbourNode);
            }

            return neighbourTiles;
        }

        private FlowFieldTile GetTileAtRelativePos(FlowFieldTile[] grid, Vector2i originalPos, Vector2i relativePos) {
            Vector2i nodePosition = originalPos + relativePos;

            // Either axis outside 0..size-1 gives null, for example (-1,0) or (width,0).
            if(nodePosition.x < 0 || nodePosition.x >= _size.x || nodePosition.y < 0 || nodePosition.y >= _size.y)
                return null;

            return grid[ToID(nodePosition)];
        }
    }
}
