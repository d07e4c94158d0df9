/*
 * Builds axis-aligned bounds in three ways. It merges two integer bounds in the XY plane, boxes a
 * list of tile cells with a margin, and boxes spline samples with a margin. The integer version
 * gives tile-style bounds whose upper edge is exclusive; the float version gives a centred Bounds.
 * Both boxing methods throw ArgumentException on null or empty input.
 */
using System;
using System.Collections.Generic;
using Dreamteck.Splines;
using UnityEngine;

namespace CALLENEX.Graph
{
    public static class TilemapHelper
    {
        public static BoundsInt Encapsulate(this BoundsInt bounds1, BoundsInt bounds2)
        {
            int    minX = Math.Min(bounds1.min.x, bounds2.min.x);
            int    minY = Math.Min(bounds1.min.y, bounds2.min.y);

            int   maxX = Math.Max(bounds1.max.x, bounds2.max.x);
            int   maxY = Math.Max(bounds1.max.y, bounds2.max.y);
            
            // Only x and y are merged, so the result has z position 0 and depth 0 whatever the
            // inputs were.
            return new BoundsInt(minX, minY, 0, maxX - minX, maxY - minY, 0);
        }
        
        public static BoundsInt CreateBoundsFromPoints(List<Vector3Int> positions, int extension)
        {
            if (positions == null || positions.Count == 0)
            {
                throw new ArgumentException("[CALLENEX][TilemapHelper] Positions list cannot be null or empty");
            }

            Vector3Int min = positions[0];
            Vector3Int max = positions[0];

            foreach (Vector3Int position in positions)
            {
                min = Vector3Int.Min(min, position);
                max = Vector3Int.Max(max, position);
            }

            min -= new Vector3Int(extension, extension, 0);
            // The extra 1 puts the highest cell inside the bounds, because BoundsInt max is
            // exclusive. One cell at (2,3) with extension 1 gives min (1,2) and size (3,3). Z
            // keeps the points' own range.
            max += new Vector3Int(extension+1, extension+1, 0);
            
            Vector3Int size = max - min;
            return new BoundsInt(min, size);
        }

        public static Bounds CreateBoundsFromPoints(SplineSample[] positions, int extension = 0)
        {
            if (positions == null || positions.Length == 0)
            {
                throw new ArgumentException("[CALLENEX][TilemapHelper] Positions list cannot be null or empty");
            }

            Vector3 min = positions[0].position;
            Vector3 max = positions[0].position;

            foreach (SplineSample position in positions)
            {
                min = Vector3.Min(min, position.position);
                max = Vector3.Max(max, position.position);
            }

            min = min - new Vector3(extension,  extension, 0);
            max = max + new Vector3(extension, extension, 0);
            
            Vector3 size = max - min;
            // There is no +1 here because float bounds are continuous. Bounds takes a centre and a
            // size, so the centre is computed as the midpoint of min and max.
            return new Bounds(min + (size / 2), size);
        }
    }
}
