/*
 * Draws the resource zones of each location. The first Render call for a location draws all its
 * tile layers over the whole bounds in one call to ResourceZoneManager.RenderTiles. It also queues
 * the location as 7x7 chunks, sorted by how close each chunk's corner is to the virtual camera.
 * HandleRenderChunks drains those queues one chunk at a time, redrawing only the sub-levels, with
 * a short unscaled-time pause after each chunk. The current location's queue goes first, then any
 * other non-empty queue. Later Render calls for the same location only change which queue has
 * priority.
 */
using System;
using System.Collections.Generic;
using CALLENEX.Graph;
using CALLENEX.TilemapDB;
using UnityEngine;

public class GraphLocationRenderer : MonoBehaviour
{
    private const int RENDER_CHUNK_SIZE = 7;
    private const int CAMERA_BOUNDS_EXPAND_SIZE = 20;
    private const float CAMERA_FIRST_TIME_RENDER_SIZE_MODIFIER = 0.5f;
    private const float RENDER_CHUNKS_TIMEOUT = 0.01f;

    private readonly Dictionary<LocationData, List<ResourceZoneDataSO>> _locationsResourceZone =
        new Dictionary<LocationData, List<ResourceZoneDataSO>>();

    private readonly Dictionary<LocationData, List<RenderChunk>> _renderChunks =
        new Dictionary<LocationData, List<RenderChunk>>();

    private bool _hasRenderJob;
    private LocationData _currentLocation;
    private float _timeToRenderLeft;

    private ResourceZoneManager _resourceZoneManager;
    private CameraManager _cameraManager;

    /// <summary>
    /// Calling Init twice without Dispose throws, because Dictionary.Add rejects a location that is
    /// already present.
    /// </summary>
    public void Init(ResourceZoneManager resourceZoneManager, CameraManager cameraManager)
    {
        _resourceZoneManager = resourceZoneManager;
        _cameraManager = cameraManager;

        foreach (LocationData location in DataManager.DataStorage.Locations)
        {
            _locationsResourceZone.Add(location, location.GetResourceZones());
        }
    }

    /// <summary>
    /// After this, Init must run again before Render, since RenderFirstTime looks up the zone list
    /// by location.
    /// </summary>
    public void Dispose()
    {
        _locationsResourceZone.Clear();
        _renderChunks.Clear();
    }

    public void Render(LocationData location)
    {
        _currentLocation = location;

        if (!_renderChunks.ContainsKey(location))
        {
            RenderFirstTime(location);
        }
    }

    /// <summary>
    /// The chunks are sorted before queuing, so the chunks nearest the camera are taken first by
    /// GetNextRenderChunk.
    /// </summary>
    private void RenderFirstTime(LocationData location)
    {
        _renderChunks.Add(location, CreateLocationBoundsChunks(location));
        SortRenderChunks(location, _cameraManager.VirtualCameraPosition);

        _resourceZoneManager.RenderTiles(location.Bounds, TilemapDBTileType.ALL,
            _locationsResourceZone[location]);

        if (_renderChunks[location].Count > 0)
        {
            _hasRenderJob = true;
        }
    }

    /// <summary>
    /// Chunks start at the minimum corner in steps of 7, so the last chunk in a row can extend past
    /// the bounds. For example, a width of 10 gives chunks at 0 and 7, and the second one covers 7
    /// to 13. The chunk depth is 0, and RenderTiles later draws it with depth 1.
    /// </summary>
    private List<RenderChunk> CreateLocationBoundsChunks(LocationData location)
    {
        List<RenderChunk> chunks = new List<RenderChunk>();

        int minX = location.Bounds.xMin;
        int maxX = location.Bounds.xMax;
        int minY = location.Bounds.yMin;
        int maxY = location.Bounds.yMax;

        const int chunkSize = RENDER_CHUNK_SIZE;

        for (int i = minX; i < maxX; i += chunkSize)
        {
            for (int j = minY; j < maxY; j += chunkSize)
            {
                var chunkBounds = new BoundsInt(i, j, 0, chunkSize, chunkSize, 0);
                var chunkPosition = new Vector2Int(i, j);
                chunks.Add(new RenderChunk(chunkBounds, chunkPosition));
            }
        }

        return chunks;
    }

    private BoundsInt GetCameraModifiedBoundsInt()
    {
        var cameraModifiedBounds = _cameraManager.GetCurrentCameraBounds();
        cameraModifiedBounds.Expand(new Vector3(CAMERA_BOUNDS_EXPAND_SIZE, CAMERA_BOUNDS_EXPAND_SIZE, 0));

        return new BoundsInt()
        {
            min = Vector3Int.FloorToInt(cameraModifiedBounds.min),
            max = Vector3Int.CeilToInt(cameraModifiedBounds.max)
        };
    }

    /// <summary>
    /// Compares squared distances from each chunk's minimum corner to the given position. This
    /// gives the same order as true distances without taking square roots.
    /// </summary>
    private void SortRenderChunks(LocationData location, Vector2 position)
    {
        _renderChunks[location].Sort((c1, c2) =>
        {
            float sqrDistance1 = (c1.Position - position).sqrMagnitude;
            float sqrDistance2 = (c2.Position - position).sqrMagnitude;
            return sqrDistance1.CompareTo(sqrDistance2);
        });
    }

    /// <summary>
    /// Removes from the front of the list, so the queue order is the sorted order.
    /// </summary>
    private RenderChunk GetNextRenderChunk(LocationData location)
    {
        if (_renderChunks[location].Count == 0)
        {
            return null;
        }
        
        RenderChunk renderChunk = _renderChunks[location][0];
        _renderChunks[location].RemoveAt(0);

        return renderChunk;
    }

    private BoundsInt GetFirstTimeRenderBoundsInt(LocationData location)
    {
        var fullCameraBounds = GetCameraModifiedBoundsInt();

        var renderBounds = fullCameraBounds;
        var renderSpace = fullCameraBounds.size.x * CAMERA_FIRST_TIME_RENDER_SIZE_MODIFIER;

        Vector3 cameraPosition = fullCameraBounds.center;
        var hasAllChunks = false;
        
        while (!hasAllChunks)
        {
            RenderChunk renderChunk = GetNextRenderChunk(location);
            if (renderChunk == null)
            {
                hasAllChunks = true;
                break;
            }

            if (Vector2.Distance(renderChunk.Position, cameraPosition) < renderSpace)
            {
                renderBounds = renderBounds.Encapsulate(renderChunk.Bounds);
            }
            else
            {
                hasAllChunks = true;
            }
        }

        return renderBounds;
    }

    /// <summary>
    /// Uses unscaled time, so changing the time scale does not slow the queue. Each call renders at
    /// most one chunk and then waits RENDER_CHUNKS_TIMEOUT before the next. When every queue is
    /// empty, _hasRenderJob is cleared until another first render sets it.
    /// </summary>
    private void HandleRenderChunks()
    {
        if (!_hasRenderJob)
        {
            return;
        }

        _timeToRenderLeft -= Time.unscaledDeltaTime;
        if (_timeToRenderLeft > 0f)
        {
            return;
        }

        if (!GetTargetLocationToRender(out LocationData targetLocation))
        {
            _hasRenderJob = false;
            return;
        }
        
        RenderChunk renderChunk = GetNextRenderChunk(targetLocation);

        _resourceZoneManager.RenderTiles(renderChunk.Bounds, TilemapDBTileType.SUB_LEVELS,
            _locationsResourceZone[targetLocation]);

        _timeToRenderLeft = RENDER_CHUNKS_TIMEOUT;
    }

    /// <summary>
    /// Falls back to the first non-empty queue in the dictionary's enumeration order when the
    /// current location has nothing left.
    /// </summary>
    private bool GetTargetLocationToRender(out LocationData location)
    {
        if (_currentLocation != null && _renderChunks.ContainsKey(_currentLocation) &&
            _renderChunks[_currentLocation].Count > 0)
        {
            location = _currentLocation;
            return true;
        }

        foreach (var kvp in _renderChunks)
        {
            if (kvp.Value.Count == 0)
            {
                continue;
            }

            location = kvp.Key;
            return true;
        }

        location = null;
        return false;
    }

    private class RenderChunk
    {
        public BoundsInt Bounds;
        public Vector2Int Position;

        public RenderChunk(BoundsInt bounds, Vector2Int position)
        {
            Bounds = bounds;
            Position = position;
        }
    }
}
