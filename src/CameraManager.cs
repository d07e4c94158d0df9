/*
 * Drives a Cinemachine orthographic camera inside the bounds of the current location and keeps a
 * camera position and size for each location. ChangeMissionZone caches the location's bounds, and
 * both clamp methods read them, so it must run before clamped moves for a location. Clamped
 * changes go through the VirtualCameraPosition and VirtualCameraSize setters, which write the
 * per-location record that ToSaveSchema saves and ApplySave restores. SetOrthographicSize and
 * SetCameraPosition also add up zoom and move distances and send a quest event once each one
 * passes its threshold.
 */
using System.Collections.Generic;
using UnityEngine;
using Cinemachine;
using UniRx;
using Tokyo;
using CALLENEX.Input;
using CALLENEX.Data;

public class CameraManager : MonoBehaviour, IMPTService
{
    [SerializeField] private GraphData _graphData;
    [Space]
    [SerializeField] private Camera _mainCamera;
    [SerializeField] private CinemachineVirtualCamera _vCam;
    [SerializeField] private AnimationCurve _introSizeCurve;

    /// <summary>
    /// The minimum is enforced by ClampCameraSize and is the starting size for a location with no
    /// record. Both values set the 0..1 range given to shaders.
    /// </summary>
    private const float CAMERA_SIZE_MIN = 16f;
    private const float CAMERA_SIZE_MAX = 32f;
    private const string CAMERA_SIZE_GLOBAL_SHADER_PROPERTY = "g_CameraSize";

    private static readonly int _cameraSizeShaderPropID = Shader.PropertyToID(CAMERA_SIZE_GLOBAL_SHADER_PROPERTY);

    private readonly Dictionary<LocationData, CameraLocationStatus> _locationStatus = new Dictionary<LocationData, CameraLocationStatus>();
    public AnimationCurve IntroSizeCurve => _introSizeCurve;
    /// <summary>
    /// Screen pixels per world unit: a screen 1080 pixels high at size 16 gives 1080 / 2 / 16 =
    /// 33.75.
    /// </summary>
    public float WorldToPixel => Screen.height / 2f / _mainCamera.orthographicSize;
    public Vector3 VirtualCameraPosition
    {
        get => _vCam.transform.position;
        // TryAdd creates a record for a location seen for the first time, using the current size.
        // The next line then overwrites the position in either case.
        private set
        {
            // z is forced to -10 whatever the caller passes, so 2D points with z = 0 are accepted.
            value.z = -10f;
            _locationStatus.TryAdd(_graphData.CurrentLocation, new CameraLocationStatus(value, VirtualCameraSize));
            _locationStatus[_graphData.CurrentLocation].Position = value;
            _vCam.transform.position = value;
        }
    }
    private float VirtualCameraSize
    {
        get => _vCam.m_Lens.OrthographicSize;
        set
        {
            _locationStatus.TryAdd(_graphData.CurrentLocation, new CameraLocationStatus(VirtualCameraPosition, value));
            _locationStatus[_graphData.CurrentLocation].Size = value;

            _vCam.m_Lens.OrthographicSize = value;
        }
    }
    public Camera MainCamera => _mainCamera;

    /// <summary>
    /// A move event needs more than 6 accumulated units for direct moves or 0.75 for indirect ones.
    /// A zoom event needs more than 8 units of size change.
    /// </summary>
    private const float QUEST_MOVE_DISTANCE_DIRECT_THRESHOLD = 6f;
    private const float QUEST_MOVE_DISTANCE_INDIRECT_THRESHOLD = 0.75f;
    private const float QUEST_ZOOM_DISTANCE_THRESHOLD = 8f;

    private float _moveDistance;
    private float _zoomDistance;
    /// <summary>
    /// Each flag turns false once its event is sent, which stops accumulation until Dispose sets it
    /// back.
    /// </summary>
    private bool _isNeedCalcMoveDistance = true;
    private bool _isNeedCalcZoomDistance = true;

    public void Dispose()
    {
        _isNeedCalcMoveDistance = true;
        _isNeedCalcZoomDistance = true;

        _moveDistance = 0f;
        _zoomDistance = 0f;
    }

    public void SetOrthographicSize(float size)
    {
        if (_isNeedCalcZoomDistance)
        {
            // The change is measured against the requested size before clamping, so asking for 40
            // at size 16 adds 24 even if the camera stops lower.
            _zoomDistance += Mathf.Abs(VirtualCameraSize - size);

            if (_zoomDistance > QUEST_ZOOM_DISTANCE_THRESHOLD)
            {
                ServiceLocator.Current.Get<CALLENEX.Quests.QuestManager>().SendEvent(CALLENEX.Quests.QuestEventType.UI, DataManager.QuestUIEventTypes.CameraZoom);

                _isNeedCalcZoomDistance = false;
            }
        }

        VirtualCameraSize = ClampCameraSize(size);
        // The position is clamped again because the allowed range shrinks as the size grows.
        VirtualCameraPosition = ClampCameraPosition(VirtualCameraPosition);

        // Shaders get the size normalised to 0..1 over 16..32, e.g. size 24 gives 0.5. The
        // clamped size, the camera's own, is used here.
        Shader.SetGlobalFloat(_cameraSizeShaderPropID, Mathf.InverseLerp(CAMERA_SIZE_MIN, CAMERA_SIZE_MAX, VirtualCameraSize));
    }

    /// <summary>
    /// Sets the lens and transform directly, without clamping, quest tracking or a per-location
    /// record, so it does not depend on bounds cached by ChangeMissionZone.
    /// </summary>
    public void SetCameraRough(Vector3 position, float size)
    {
        _vCam.m_Lens.OrthographicSize = size;
        position.z = -10f;
        _vCam.transform.position = position;
        
        Shader.SetGlobalFloat(_cameraSizeShaderPropID, Mathf.InverseLerp(CAMERA_SIZE_MIN, CAMERA_SIZE_MAX, size));
    }

    public void SetCameraPosition(Vector3 position, bool isDirectMove = true, bool calcDistance = false)
    {
        if (_isNeedCalcMoveDistance && calcDistance)
        {
            // Adds the world distance divided by WorldToPixel: at 33.75, a 67.5-unit move adds 2.
            _moveDistance += (VirtualCameraPosition - position).magnitude / WorldToPixel;
            var distanceThreshold = isDirectMove ? QUEST_MOVE_DISTANCE_DIRECT_THRESHOLD : QUEST_MOVE_DISTANCE_INDIRECT_THRESHOLD;
            
            if (_moveDistance > distanceThreshold)
            {
                ServiceLocator.Current.Get<CALLENEX.Quests.QuestManager>().SendEvent(CALLENEX.Quests.QuestEventType.UI, DataManager.QuestUIEventTypes.CameraMove);
                _isNeedCalcMoveDistance = false;
            }
        }

        var clampedPosition = ClampCameraPosition(position);
        // When Cinemachine's final position differs from its raw one, the result is blended 10%
        // toward the final position: a clamped x of 10 with a final x of 20 gives 11.
        if (_vCam.State.FinalPosition != _vCam.State.RawPosition)
        {
            VirtualCameraPosition = Vector3.Lerp(clampedPosition, _vCam.State.FinalPosition, 0.1f);
        }
        else
        {
            VirtualCameraPosition = clampedPosition;
        }
    }

    private Bounds CreateCameraBounds(Vector3 cameraPosition, float cameraSize)
    {
        // Size 16 on a 1920x1080 screen gives a box of 32 by about 56.9 around the camera.
        var aspect = (float)Screen.width / Screen.height;
        var cameraHeight = cameraSize * 2.0f;

        cameraPosition.z = 0;
        return new Bounds(cameraPosition, new Vector3(cameraHeight * aspect, cameraHeight, 0));
    }

    public Bounds GetCurrentCameraBounds()
    {
        return CreateCameraBounds(VirtualCameraPosition, VirtualCameraSize);
    }

    public void MoveCameraWith(Vector3 positionOffset)
    {
        SetCameraPosition(VirtualCameraPosition + positionOffset, false, true);
    }

    /// <summary>
    /// The location bounds shrunk by one unit on every side. They are filled by ChangeMissionZone
    /// and read by both clamp methods.
    /// </summary>
    private int _cachedCurrentLocationMinX;
    private int _cachedCurrentLocationMaxX;
    private int _cachedCurrentLocationMinY;
    private int _cachedCurrentLocationMaxY;
    private int _cachedCurrentLocationSizeX;
    private int _cachedCurrentLocationSizeY;

    public void ChangeMissionZone()
    {
        var isLocationDataSaved = _locationStatus.ContainsKey(_graphData.CurrentLocation);

        _cachedCurrentLocationMinX = _graphData.CurrentLocation.Bounds.xMin + 1;
        _cachedCurrentLocationMaxX = _graphData.CurrentLocation.Bounds.xMax - 1;
        _cachedCurrentLocationMinY = _graphData.CurrentLocation.Bounds.yMin + 1;
        _cachedCurrentLocationMaxY = _graphData.CurrentLocation.Bounds.yMax - 1;
        _cachedCurrentLocationSizeX = _graphData.CurrentLocation.Bounds.size.x - 2;
        _cachedCurrentLocationSizeY = _graphData.CurrentLocation.Bounds.size.y - 2;

        // A location visited before gets its recorded position and size back; a new one starts at
        // its StartCameraPosition and the minimum size. The size is set first, so the position
        // clamp uses the new size.
        var targetLocationCameraPosition = isLocationDataSaved ? _locationStatus[_graphData.CurrentLocation].Position : (Vector3)_graphData.CurrentLocation.StartCameraPosition;
        var targetLocationCameraSize = isLocationDataSaved ? _locationStatus[_graphData.CurrentLocation].Size : CAMERA_SIZE_MIN;

        VirtualCameraSize = ClampCameraSize(targetLocationCameraSize);
        VirtualCameraPosition = ClampCameraPosition(targetLocationCameraPosition);
    }

    /// <summary>
    /// Half height is the size and half width is the size times the aspect. For x bounds 1..99,
    /// size 16 and a 16:9 aspect, x is held between about 29.4 and 70.6.
    /// </summary>
    private Vector3 ClampCameraPosition(Vector3 targetPosition)
    {
        var currentCameraSize = VirtualCameraSize;

        var cameraHalfWidth = VirtualCameraSize * MainCamera.aspect;

        var minX = (float)_cachedCurrentLocationMinX + cameraHalfWidth;
        var maxX = (float)_cachedCurrentLocationMaxX - cameraHalfWidth;

        var minY = (float)_cachedCurrentLocationMinY + currentCameraSize;
        var maxY = (float)_cachedCurrentLocationMaxY - currentCameraSize;

        var newX = Mathf.Clamp(targetPosition.x, minX, maxX);
        var newY = Mathf.Clamp(targetPosition.y, minY, maxY);

        return new Vector3(newX, newY, targetPosition.z);
    }

    /// <summary>
    /// A screen narrower than the location is limited by height (sizeY / 2), otherwise by width.
    /// For a 98 by 58 location on a 16:9 screen, width limits the size to about 27.6, so the
    /// location sets the upper bound rather than CAMERA_SIZE_MAX.
    /// </summary>
    private float ClampCameraSize(float targetSize)
    {
        var screenAspect = MainCamera.aspect;
        var locationAspect = (float)_cachedCurrentLocationSizeX / _cachedCurrentLocationSizeY;

        var newMaxSize = screenAspect < locationAspect ? _cachedCurrentLocationSizeY / 2f : _cachedCurrentLocationSizeX / screenAspect / 2f;
        // If newMaxSize falls below 16, the max wins over the min, so the view never exceeds the
        // location.
        var newSize = Mathf.Min(Mathf.Max(targetSize, CAMERA_SIZE_MIN), newMaxSize);

        return newSize;
    }

    public Dictionary<string, CameraLocationDataSaveSchema> ToSaveSchema()
    {
        var saveSchema = new Dictionary<string, CameraLocationDataSaveSchema>();

        foreach (var pair in _locationStatus)
        {
            saveSchema.Add(pair.Key.ID, new CameraLocationDataSaveSchema(pair.Value));
        }

        return saveSchema;
    }

    /// <summary>
    /// Saved locations replace existing records, and other records stay as they are. The camera
    /// does not move here; a restored record takes effect when ChangeMissionZone next runs for that
    /// location.
    /// </summary>
    public void ApplySave(Dictionary<string, CameraLocationDataSaveSchema> saveSchema)
    {
        foreach (var pair in saveSchema)
        {
            var location = DataManager.DataStorage.GetConfig<LocationData>(pair.Key);
            var status = new CameraLocationStatus(pair.Value);

            if (_locationStatus.ContainsKey(location))
            {
                _locationStatus[location] = status;
            }
            else
            {
                _locationStatus.Add(location, status);
            }
        }
    }

    /// <summary>
    /// This is a reference type, so the setters' indexer writes change the stored record in place.
    /// </summary>
    public class CameraLocationStatus
    {
        public Vector3 Position;
        public float Size;

        public CameraLocationStatus(Vector3 position, float size)
        {
            Position = position;
            Size = size;
        }

        public CameraLocationStatus(CameraLocationDataSaveSchema schema)
        {
            // Only x and y come from the save; z stays 0 until the position passes through the
            // VirtualCameraPosition setter.
            Position = schema.Position.ToVector2();
            Size = schema.Size;
        }
    }
}
