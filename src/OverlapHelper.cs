/*
 * Tests overlaps among nodes, spline links, grid tiles and points. Most tests first reject with a
 * cheap axis-aligned box comparison and only then walk line segments through
 * TokyoCollisions.IntersectLines2D. A spline path array is read as two equal-length point
 * sequences, where index i pairs with index count+i, and a rectangle overlaps the path when one of
 * its edges crosses a segment. Spline-to-spline checks resample both links into shared static
 * buffers and ignore crossings between nearly parallel segments.
 */
using System.Collections.Generic;
using System.Linq;
using Dreamteck.Splines;
using Tokyo.Math.Collisions;
using UnityEngine;

public static class OverlapHelper
{
    private const int SPLINE_OVERLAP_RESOLUTION = 96;
    private const float HALF_PI = 1.57079637f;

    /// <summary>
    /// Appends every node whose box meets the spline box and whose edges cross the path. The list
    /// is never cleared, and a null path returns false without touching it.
    /// </summary>
    public static bool OverlapSplineNodes(Bounds splineBounds, Vector2[] splinePath, IEnumerable<BaseNode> nodes, ref List<BaseNode> overlappedNodes)
    {
        bool overlap = false;
        if (splinePath == null)
        {
            return overlap;
        }

        foreach (BaseNode nodeItem in nodes)
        {
            if (!splineBounds.Intersects(nodeItem.NodeBounds) || !IntersectBoundsSpline(nodeItem.NodeBounds, splinePath))
            {
                continue;
            }

            overlappedNodes.Add(nodeItem);
            overlap = true;
        }

        return overlap;
    }

    public static bool OverlapSplineResourceZones(SampleCollection sampleCollection, List<Vector3Int> tilesCandidates, ref List<Vector3Int> overlappedTiles)
    {
        bool overlap = false;
        foreach (Vector3Int tile in tilesCandidates)
        {
            foreach (SplineSample pose in sampleCollection.samples)
            {
                // A sample counts when it lies in (x, x+1] × (y, y+1], so a point exactly on a
                // tile's lower or left edge belongs to the neighbouring tile. A tile is added once
                // for each sample inside it, so the list can hold duplicates.
                if (pose.position.x > tile.x && pose.position.x <= tile.x + 1
                                              && pose.position.y > tile.y &&
                                              pose.position.y <= tile.y + 1)
                {
                    overlappedTiles.Add(tile);
                    overlap = true;
                }
            }
        }

        return overlap;
    }

    public static bool IsOverlapSplineSplines(BaseLink checkLink, IEnumerable<BaseLink> links)
    {
        SampleCollection checkSampleCollection = checkLink.SplineSampleCollection;

        foreach (BaseLink baseLink in links)
        {
            // A link is never tested against itself; the first link that passes both the box test
            // and the crossing test ends the search.
            if (checkLink == baseLink
                || !OverlapBounds(checkLink, baseLink)
                || !IntersectSplineWithSpline(checkSampleCollection, baseLink.SplineSampleCollection))
            {
                continue;
            }

            return true;
        }

        return false;
    }


    public static bool OverlapNodeWithNodes(BaseNode checkNode, IEnumerable<BaseNode> nodes)
    {
        return nodes.Any(node => checkNode != node && checkNode.NodeBounds.Intersects(node.NodeBounds));
    }


    public static bool OverlapNodeSplines(BaseNode checkNode, IEnumerable<BaseLink> links)
    {
        // Candidates are filtered by each link's Bounds, while the exact test checks the node's
        // edges against GetSplinePath.
        IEnumerable<BaseLink> potencialCheckLinks =
            links.Where(link => link.Bounds.Intersects(checkNode.NodeBounds));

        foreach (BaseLink potencialCheckLink in potencialCheckLinks)
        {
            if (IntersectBoundsSpline(checkNode.NodeBounds, potencialCheckLink.GetSplinePath()))
            {
                return true;
            }
        }

        return false;
    }


    public static bool OverlapTileWithSplines(int x, int y, List<BaseLink> links)
    {
        foreach (BaseLink link in links)
        {
            // The tile spans x..x+1 and y..y+1 and is compared with the link's cached bounds
            // before the more costly path test.
            if (OverlapBounds(x, y, (x + 1), (y + 1), link.CachedNodeBoundsMinX, link.CachedNodeBoundsMinY,
                    link.CachedNodeBoundsMaxX, link.CachedNodeBoundsMaxY))
            {
                if (IntersectBoundsSpline(x, y, (x + 1), (y + 1), link.GetSplinePath()))
                {
                    return true;
                }
            }
        }

        return false;
    }

    public static bool OverlapTileWithNodes(int x, int y, List<BaseNode> nodes)
    {
        foreach (BaseNode node in nodes)
        {
            if (OverlapBounds(x, y, (x + 1), (y + 1), node.CachedNodeBoundsMinX, node.CachedNodeBoundsMinY,
                    node.CachedNodeBoundsMaxX, node.CachedNodeBoundsMaxY))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// When the method returns true, isSelfNode tells whether the overlapping node was checkNode;
    /// when no node overlaps, it is false.
    /// </summary>
    public static bool OverlapTileWithNodesWithCheckSelf(int x, int y, List<BaseNode> nodes, BaseNode checkNode, out bool isSelfNode)
    {
        foreach (BaseNode node in nodes)
        {
            isSelfNode = node == checkNode;
            if (OverlapBounds(x, y, (x + 1), (y + 1), node.CachedNodeBoundsMinX, node.CachedNodeBoundsMinY,
                    node.CachedNodeBoundsMaxX, node.CachedNodeBoundsMaxY))
            {
                return true;
            }
        }
        isSelfNode = false;
        return false;
    }

    public static bool FullyOverlapBoundsInt(BoundsInt parent, BoundsInt child)
    {
        // Every side is compared inclusively, so equal bounds count as fully overlapping.
        return parent.min.x <= child.min.x &&
               parent.min.y <= child.min.y &&
               parent.max.x >= child.max.x &&
               parent.max.y >= child.max.y;
    }


    private static bool OverlapBounds(BaseLink a, BaseLink b)
    {
        return OverlapBounds(a.CachedNodeBoundsMinX, a.CachedNodeBoundsMinY, a.CachedNodeBoundsMaxX,
            a.CachedNodeBoundsMaxY,
            b.CachedNodeBoundsMinX, b.CachedNodeBoundsMinY, b.CachedNodeBoundsMaxX, b.CachedNodeBoundsMaxY);
    }
    
    private static bool OverlapBounds(
        float minAx, float minAy, float maxAx, float maxAy,
        float minBx, float minBy, float maxBx, float maxBy)
    {
        // Strict comparisons make touching boxes count as separate: a tile spanning x 2 to 3 and a
        // box starting at x 3 do not overlap.
        if (minAx >= maxBx || minBx >= maxAx)
        {
            return false;
        }
        if (minAy >= maxBy || minBy >= maxAy)
        {
            return false;
        }
        return true;
    }

    #region Collisions
    public static bool IntersectBoundsSpline(Bounds bounds, Vector2[] splinePath)
    {
        float minX = bounds.min.x;
        float maxX = bounds.max.x;
        float maxY = bounds.max.y;
        float minY = bounds.min.y;

        return IntersectBoundsSpline(minX, minY, maxX, maxY, splinePath);
    }

    /// <summary>
    /// Only crossings of the four rectangle edges count, so a path lying wholly inside the
    /// rectangle without reaching an edge returns false.
    /// </summary>
    public static bool IntersectBoundsSpline(float minX, float minY, float maxX, float maxY, Vector2[] splinePath)
    {
        Vector2 p0 = new Vector2(minX, minY);
        Vector2 p1 = new Vector2(maxX, minY);
        Vector2 p2 = new Vector2(maxX, maxY);
        Vector2 p3 = new Vector2(minX, maxY);

        if (IntersectLineWithSpline(p0, p1, splinePath))
        {
            return true;
        }

        if (IntersectLineWithSpline(p1, p2, splinePath))
        {
            return true;
        }

        if (IntersectLineWithSpline(p2, p3, splinePath))
        {
            return true;
        }

        if (IntersectLineWithSpline(p3, p0, splinePath))
        {
            return true;
        }

        return false;
    }

    private static bool IntersectLineWithSpline(Vector2 p0, Vector2 p1, Vector2[] splinePath)
    {
        // Integer division drops the trailing element of an odd-length array. With length 10 there
        // are 5 points per half: the method tests segments (i, 5+i) for i 0..4, plus (i, i+1) and
        // (5+i, 6+i) for i 0..3.
        int pathSampleCount = splinePath.Length / 2;
        for (int i = 0; i < pathSampleCount; i++)
        {
            if (TokyoCollisions.IntersectLines2D(p0, p1, splinePath[i], splinePath[pathSampleCount + i]))
            {
                return true;
            }

            // The last pair has no next point, so only its cross segment is tested.
            if (i + 1 >= pathSampleCount)
            {
                continue;
            }

            if (TokyoCollisions.IntersectLines2D(p0, p1, splinePath[i], splinePath[i + 1]))
            {
                return true;
            }

            if (TokyoCollisions.IntersectLines2D(p0, p1, splinePath[pathSampleCount + i], splinePath[pathSampleCount + i + 1]))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// These buffers are shared across calls and overwritten by each spline-to-spline check.
    /// </summary>
    private static readonly Vector3[] spline1checkArray = new Vector3[SPLINE_OVERLAP_RESOLUTION];
    private static readonly Vector3[] spline2checkArray = new Vector3[SPLINE_OVERLAP_RESOLUTION];

    private static bool IntersectSplineWithSpline(SampleCollection sample1Collection,
        SampleCollection sample2Collection)
    {
        for (int i = 0; i < SPLINE_OVERLAP_RESOLUTION; i++)
        {
            // t runs from 0 to 95/96, so t = 1 is never sampled and the last segment ends at
            // 95/96.
            spline1checkArray[i] = sample1Collection.Evaluate(i / (float)SPLINE_OVERLAP_RESOLUTION).position;
            spline2checkArray[i] = sample2Collection.Evaluate(i / (float)SPLINE_OVERLAP_RESOLUTION).position;
        }

        for (int i = 0; i < SPLINE_OVERLAP_RESOLUTION; i++)
        {
            // The final sample starts no segment; skipping it keeps i + 1 inside the buffer.
            if (i + 1 >= SPLINE_OVERLAP_RESOLUTION)
            {
                continue;
            }

            for (int j = 0; j < SPLINE_OVERLAP_RESOLUTION; j++)
            {
                if (j + 1 >= SPLINE_OVERLAP_RESOLUTION)
                {
                    continue;
                }

                if(!TokyoCollisions.IntersectLines2D(spline1checkArray[i], spline1checkArray[i + 1],
                       spline2checkArray[j],
                       spline2checkArray[j + 1]))
                {
                    continue;
                }

                // Crossings between nearly parallel segments are ignored, so two links running
                // along each other are not reported as overlapping.
                if (IsCoDirectedCheck(spline1checkArray[i], spline1checkArray[i + 1], spline2checkArray[j],
                    spline2checkArray[j + 1]))
                {
                    continue;
                }

                return true;
            }
        }

        return false;
    }

    private static bool IsCoDirectedCheck(Vector3 l1pa, Vector3 l1pb, Vector3 l2pa, Vector3 l2pb)
    {
        Vector3 checkPerpendicular = l1pb - l1pa;
        Vector3 checkingPerpendicular = l2pb - l2pa;

        // The angle is folded into 0..π/2 so that opposite directions count as well: 170° becomes
        // 10°, about 0.17 rad, which is under the 0.28 limit and so co-directed, while 90° is not.
        float angleRad = Vector3.Angle(checkPerpendicular, checkingPerpendicular) * Mathf.Deg2Rad;

        if (angleRad > HALF_PI)
        {
            angleRad = Mathf.PI - angleRad;
        }

        return angleRad < 0.28f;
    }
    #endregion

    #region Contains Bounds

    public static bool OverlapTileWithPoint(int tileX, int tileY, float pointX, float pointY)
    {
        // The tile is half-open, [x, x+1): a point at 3.0 lies in tile 3 here, unlike the
        // resource-zone test, where it falls in tile 2.
        return pointX >= tileX && pointX < tileX + 1 && pointY >= tileY && pointY < tileY + 1;
    }

    public static bool ContainsPointInBoundsIns(BoundsInt bounds, Vector2 point)
    {
        // xMax and yMax are exclusive, matching OverlapTileWithPoint.
        return point.x >= bounds.xMin && point.x < bounds.xMax && point.y >= bounds.yMin && point.y < bounds.yMax;
    }

    #endregion
}
