/*
 * Runs weather events. After Init supplies a MaintenanceManager, each frame it drifts a global
 * wind direction and counts down to the next rain event. A rain event picks one of up to three
 * unlocked renovation constructions with the lowest uptime, spawns rain just outside the nearest
 * edge of its location and sends it toward the construction. Objects come from one ObjectPool per
 * WeatherData: taking adds them to the active list and activates them, and the completion callback
 * releases, removes and deactivates them. Saving writes the remaining time and each active object;
 * loading rebuilds them through the same pool path and then applies their state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALLENEX;
using CALLENEX.Data;
using UnityEngine;
using UnityEngine.Pool;
using Random = UnityEngine.Random;

public class WeatherManager : MonoBehaviour, IMPTService
{
    private const float RAIN_BORDER_OFFSET_MAX = 30f;
	private const float MAX_WEATHER_EVENT_TIME_COOLDOWN = 1500f;
	private const float TIME_PER_LOCATION_MULT = 300f;

    [SerializeField] private GraphData _graphData;
	/// <summary>
	/// Used as the WeatherData for every automatic rain event.
	/// </summary>
	public WeatherData _rain;

	/// <summary>
	/// Pools are created lazily on the first event for each WeatherData.
	/// </summary>
	private Dictionary<WeatherData, IObjectPool<BaseWeatherObject>> _pool = new Dictionary<WeatherData, IObjectPool<BaseWeatherObject>>();
	private readonly List<BaseWeatherObject> _currentActiveWeatherObjects = new List<BaseWeatherObject>();

    public Vector2 WindDir { get; private set; } = Vector2.up;
    private float _weatherEventTimeLeft = MAX_WEATHER_EVENT_TIME_COOLDOWN;
	private MaintenanceManager _maintenanceManager;
    private bool _isInited;

    public WeatherManager Init(MaintenanceManager maintenanceManager)
	{
        _maintenanceManager = maintenanceManager;
        _weatherEventTimeLeft = GetSpawnCooldown();
        _isInited = true;
        return this;
    }

    private void Update()
	{
        if (!_isInited)
        {
			return;
        }

		UpdateWindVector();
		HandleWeatherEventsStart();
	}

	private float GetSpawnCooldown()
	{
        var locationsCount = DataManager.DataStorage.Locations.Count;
        var unlockedLocationsCount = DataManager.GetUnlockedLocations().Count;
        // Locked locations times 300, clamped to 300..1500: 10 locations with 8 unlocked gives
        // 600, all unlocked gives 300, and 7 locked gives 1500.
        return Mathf.Clamp((locationsCount - unlockedLocationsCount) * TIME_PER_LOCATION_MULT, TIME_PER_LOCATION_MULT, MAX_WEATHER_EVENT_TIME_COOLDOWN);
    }

	private void OnDestroy()
	{
		Dispose();
	}

	/// <summary>
	/// Drops references to the pools and active objects without destroying the instances; Update
	/// stays idle until Init runs again.
	/// </summary>
	public void Dispose()
	{
		_isInited = false;
		_pool.Clear();
		_currentActiveWeatherObjects.Clear();
	}

	private void UpdateWindVector()
	{
		// Noise in 0..1 maps to -1..1 degrees of rotation about z per frame, so the wind direction
		// wanders slowly.
		var movePower = Mathf.PerlinNoise1D(Time.timeSinceLevelLoad) * 2 - 1;
		WindDir = Quaternion.AngleAxis(movePower, Vector3.forward) * WindDir.normalized;
	}

	private void HandleWeatherEventsStart()
	{
		_weatherEventTimeLeft -= Time.deltaTime;

		if (_weatherEventTimeLeft > 0)
		{
			return;
		}

		StartRainEvent();

		// The cooldown resets even when no construction qualified and no rain spawned.
		_weatherEventTimeLeft = GetSpawnCooldown();
	}

	private void StartRainEvent()
	{
        var unlockedLocations = DataManager.GetUnlockedLocations();
        // Take usable constructions
        var renovationConstructions = _graphData.GetConstructionByType<BaseRenovationResourceZonesConstruction>().Where(construction => unlockedLocations.Contains(construction.Location)).ToList();
        // Sort by uptime
        renovationConstructions.Sort((n1, n2) => _maintenanceManager.CalculateUptime(n1).CompareTo(_maintenanceManager.CalculateUptime(n2)));
        // Take some worth uptimes
        renovationConstructions = renovationConstructions.Take(3).ToList();

        if (renovationConstructions.Count == 0)
        {
            return;
        }

        // Sorting is ascending, so the random pick falls among the lowest-uptime constructions.
        var maintenanceConstruction = renovationConstructions[Random.Range(0, renovationConstructions.Count)];
        var constructionPosition = maintenanceConstruction.BaseNode.Center;

        var locationBounds = maintenanceConstruction.Location.Bounds;
        var pointInBoundingBox = GetClosestPoint(constructionPosition, locationBounds);
        var rainBorderOffset = Random.Range(-RAIN_BORDER_OFFSET_MAX, RAIN_BORDER_OFFSET_MAX);
        // Slides the spawn along the edge it landed on: vertical if on the left or right edge,
        // otherwise horizontal.
        var spawnOffsetPosition = pointInBoundingBox + (Mathf.Approximately(pointInBoundingBox.x, locationBounds.xMin) || Mathf.Approximately(pointInBoundingBox.x, locationBounds.xMax) ? new Vector2(0, rainBorderOffset) : new Vector2(rainBorderOffset, 0));
        // Pushes the spawn 10 units further out, along the direction from the construction through
        // the edge point.
        var spawnPosition = spawnOffsetPosition + (spawnOffsetPosition - constructionPosition).normalized * 10f;

        StartEvent(_rain, spawnPosition, constructionPosition);
    }

    /// <summary>
    /// Snaps the point to the nearest side of the bounds. With min (0,0), max (100,50) and point
    /// (20,45), the distances are left 20, right 80, top 5 and bottom 45, so y snaps to 50 and the
    /// result is (20,50). Equal distances snap both axes to a corner.
    /// </summary>
    private Vector2 GetClosestPoint(Vector2 point, BoundsInt bounds)
    {
        var returnValue = new Vector2();

        var xLeftDist = point.x - bounds.min.x;
        var xRightDist = bounds.max.x - point.x;

        var yTopDist = bounds.max.y - point.y;
        var yBottomDist = point.y - bounds.min.y;

        // Check distance from axises
        var closestXDist = xLeftDist < xRightDist ? xLeftDist : xRightDist;
        var closestYDist = yTopDist < yBottomDist ? yTopDist : yBottomDist;

        // Calc final point
        returnValue.x = closestXDist > closestYDist ? point.x : (xLeftDist < xRightDist ? bounds.min.x : bounds.max.x);
        returnValue.y = closestXDist < closestYDist ? point.y : (yTopDist < yBottomDist ? bounds.max.y : bounds.min.y);

        return returnValue;
    }

	public void StartEvent(WeatherData weatherData, Vector2 spawnPosition, Vector2 constructionPosition)
	{
		StartEventInternal(weatherData, spawnPosition, constructionPosition);
	}

	private BaseWeatherObject StartEventInternal(WeatherData weatherData, Vector2 spawnPosition, Vector2 constructionPosition)
	{
		if (!_pool.ContainsKey(weatherData))
		{
			// collectionCheck makes the pool throw if an object is released twice.
			_pool.Add(weatherData, new ObjectPool<BaseWeatherObject>(() => CreatePooledItem(weatherData), OnTakeFromPool, OnReturnedToPool, collectionCheck: true, defaultCapacity: 10, maxSize: 10000));
        }

		var newObject = _pool[weatherData].Get();
		// Set before Init, because Init reads the transform position as the start point.
		newObject.transform.position = spawnPosition;
		newObject.Init(this, constructionPosition, OnCompleteCallback);

        return newObject;
    }

    private void OnCompleteCallback(BaseWeatherObject item)
	{
        // The item's own WeatherData selects the pool it came from.
        _pool[item.WeatherData].Release(item);
    }

	private BaseWeatherObject CreatePooledItem(WeatherData weatherData)
	{
        return Instantiate(weatherData.Prefab, transform);
    }

	private void OnTakeFromPool(BaseWeatherObject item)
	{
		_currentActiveWeatherObjects.Add(item);
		item.gameObject.SetActive(true);
	}

	private void OnReturnedToPool(BaseWeatherObject item)
	{
        _currentActiveWeatherObjects.Remove(item);
        item.gameObject.SetActive(false);
    }

	public WeatherSaveSchema ToSaveSchema()
	{
		var saveSchema = new WeatherSaveSchema();
		saveSchema.NextEventTimeLeft = _weatherEventTimeLeft;
		// Only objects currently taken from a pool are saved.
		foreach (var weatherObject in _currentActiveWeatherObjects)
		{
			saveSchema.ActiveObjects.Add(weatherObject.ToSaveSchema());
		}

		return saveSchema;
	}

	public void ApplySave(WeatherSaveSchema schema)
	{
		_weatherEventTimeLeft = schema.NextEventTimeLeft;

		// A saved time of about zero skips restoring active objects.
		if (Mathf.Approximately(_weatherEventTimeLeft, 0))
		{
			return;
		}

		foreach (var weatherObjectSchema in schema.ActiveObjects)
		{
			var weatherData = DataManager.GetConfig<WeatherData>(weatherObjectSchema.WeatherID);
			// Passing the saved start as the spawn lets Init rebuild the same end point before
			// ApplySave restores position and waypoint.
			var obj = StartEventInternal(weatherData, weatherObjectSchema.StartPosition.ToVector2(), weatherObjectSchema.TargetPosition.ToVector2());
			obj.ApplySave(weatherObjectSchema);
		}

	}

}
