/*
 * A rain cloud that drifts from its spawn point toward a target, then past it to an end point the
 * same distance beyond. It reports completion through the base callback once close to that end.
 * Each frame it refreshes its position and distance to the end, moves, advances the rain shader
 * animation, and every few seconds rebuilds its tilemap as a fading patch of rain tiles. Movement
 * slows near the target, and the manager's wind pushes harder the closer it is. Init must run
 * before Update, and ApplySave after Init.
 */
using System;
using Tokyo.Math;
using UnityEngine;
using UnityEngine.Pool;
using UnityEngine.Tilemaps;

public class RainWeatherObject : BaseWeatherObject
{
    private const float MAX_MOVE_TO_SPEED = 0.35f;
	private const float MIN_MOVE_TO_SPEED = 0.05f;
	private const float HOVER_DISTANCE = 35f;
	private const float MOVE_TO_TARGET_COMPLETE_THRESHOLD = 5f;
	private const float TILEMAP_UPDATE_TIMEOUT = 5.0f;
	private const float RAIN_ANIMATION_SPEED = 5.0f;
	/// <summary>
	/// Looked up once and shared by all instances, so frames avoid repeated string lookups.
	/// </summary>
	private static readonly int _rainSpeedShaderPropID = Shader.PropertyToID("_RainSpeed");

	[SerializeField] private Tilemap _tilemap;
	[SerializeField] private TilemapRenderer _tilemapRenderer;

    private Vector2 _startPosition;
    private Vector2 _targetPosition;
	private Vector2 _endPosition;
    private Vector2 _currPosition;
    private Vector2 _currTargetVector;
    private Vector2 _currWindPower;
    private float _updateTilemapTimeLeft;
    private Vector3Int _tileCursorPos;
    private Vector2 _currTargetPoint;
    private Material _tilemapMaterial;
    private float _currTilemapSpeedOffset;
    private float _endPointDist;


    public override void Init(WeatherManager weatherManager, Vector2 targetPosition, Action<BaseWeatherObject> OnCompleteCallback = null)
    {
        base.Init(weatherManager, targetPosition, OnCompleteCallback);

        _startPosition = transform.position;
        _targetPosition = targetPosition;

        var deltaVector = _targetPosition - _startPosition;
        // normalized times magnitude equals deltaVector, so the end point mirrors the start about
        // the target: start (0,0) and target (10,0) give end (20,0).
        _endPosition = _targetPosition + deltaVector.normalized * deltaVector.magnitude;

        // Renderer.material yields an instance material, so the rain speed set below affects only
        // this object.
        _tilemapMaterial = _tilemapRenderer.material;
        _currTilemapSpeedOffset = 0f;
        // The first waypoint is the target; it switches to the end point once the target is
        // reached.
        _currTargetPoint = _targetPosition; 
    }

    private void Update()
    {
        _currPosition = transform.position;

        // Computed before moving; both the completion test and the tile fade use this pre-move
        // distance.
        _endPointDist = Vector2.Distance(_currPosition, _endPosition);
        
        HandleMoveToTarget();
        UpdateRainSpeed();
        UpdateTilemap();
    }

    private void HandleMoveToTarget()
    {
        var distToTarget = Vector2.Distance(_currPosition, _targetPosition);
       
        // Speed scales with distance to the target over 35 units: at 35 or more it is 0.35, at
        // 17.5 it is 0.2, and at 0 it is 0.05.
        var normalizedMoveToSpeed = Mathf.Clamp01(distToTarget / HOVER_DISTANCE);
        var moveToSpeed = Mathf.Lerp(MIN_MOVE_TO_SPEED, MAX_MOVE_TO_SPEED, TokyoEasings.Ease(normalizedMoveToSpeed, EaseType.Linear));

        _currTargetVector = (_currTargetPoint - _currPosition).normalized;
        // Wind is half of WindDir at the target and fades to zero at 35 units or more away.
        _currWindPower = Vector2.Lerp(_weatherManager.WindDir * 0.5f, Vector2.zero, normalizedMoveToSpeed);
        // Speed still uses distance to the original target after the waypoint becomes the end
        // point, so the cloud speeds up again as it leaves.
        _currPosition += (_currTargetVector + _currWindPower) * (moveToSpeed * Time.deltaTime);
        transform.position = _currPosition;

        // Within 5 units of the target, the waypoint becomes the end point and stays there.
        if (distToTarget < MOVE_TO_TARGET_COMPLETE_THRESHOLD)
		{
            _currTargetPoint = _endPosition;
		}

		if (_endPointDist < MOVE_TO_TARGET_COMPLETE_THRESHOLD)
		{
			// With the manager's callback, this returns the object to its pool, which deactivates
			// it.
			_onCompleteCallback?.Invoke(this);
		}
	}

	private void UpdateRainSpeed()
	{
        // Uses unscaled time, so the rain animation keeps running when the time scale is zero.
        _currTilemapSpeedOffset += RAIN_ANIMATION_SPEED * Time.unscaledDeltaTime;
        _tilemapMaterial.SetFloat(_rainSpeedShaderPropID, _currTilemapSpeedOffset);
    }

    private void UpdateTilemap()
    {
        // A fresh instance starts at zero, so its first Update rebuilds the tiles at once.
        _updateTilemapTimeLeft -= Time.deltaTime;

		if (_updateTilemapTimeLeft > 0)
		{
			return;
		}

		_updateTilemapTimeLeft = TILEMAP_UPDATE_TIMEOUT;

		// Tiles fade out as the cloud nears its end: full at 35 or more units away, zero at the
		// end point.
		var normalizedTileAlpha = Mathf.Clamp01(_endPointDist / HOVER_DISTANCE);

		var tilemapBounds = _tilemap.cellBounds;
		var tilesBlock = _tilemap.GetTilesBlock(tilemapBounds);

		for (var x = 0; x < tilemapBounds.size.x; x++)
		{
			// Tent weight, 1 at the center column and 0 at the edge: for size 10, x=5 gives 1 and
			// x=2 gives 1-|(4-10)/10| = 0.4.
			float normalizedXDistFromCenter = 1 - Mathf.Abs(((x * 2f) - tilemapBounds.size.x) / tilemapBounds.size.x);
			for (var y = 0; y < tilemapBounds.size.y; y++)
			{
				float normalizedYDistFromCenter = 1 - Mathf.Abs(((y * 2f) - tilemapBounds.size.y) / tilemapBounds.size.y);

				var tileBase = default(TileBase);
                var fadeOutAlpha = normalizedXDistFromCenter * normalizedYDistFromCenter * normalizedTileAlpha;
                if (fadeOutAlpha > 0.1f)
                {
                    tileBase = WeatherData.TileBase;
                }

                // Small velvety noise to left out some random holes between tiles
                if (fadeOutAlpha > 0.1f && fadeOutAlpha < 0.27f)
				{
                    _tileCursorPos.x = x;
                    _tileCursorPos.y = y;
                    var cellToWorldPos = _tilemap.CellToWorld(_tileCursorPos);
                    // Noise is sampled at each cell's world position, so holes appear only in the
                    // 0.1 to 0.27 edge band and follow world space rather than the cloud.
                    if (Mathf.PerlinNoise(cellToWorldPos.x * 0.085f, cellToWorldPos.y * 0.085f) > 0.5f)
                    {
                        tileBase = default;
                    }
				}

                // Row-major with x varying fastest, matching the block layout passed to
                // SetTilesBlock.
                tilesBlock[x + (y * tilemapBounds.size.x)] = tileBase;
            }
        }

        _tilemap.SetTilesBlock(tilemapBounds, tilesBlock);
    }

	public override WeatherSaveSchema.ActiveWeatherObject ToSaveSchema()
	{
		return new WeatherSaveSchema.ActiveWeatherObject
		{
			WeatherID = WeatherData.ID,
            StartPosition = new Vector2SaveSchema(_startPosition),
            TargetPosition = new Vector2SaveSchema(_targetPosition),
            CurrentTargetPosition = new Vector2SaveSchema(_currTargetPoint),
            CurrentPosition = new Vector2SaveSchema((Vector2)transform.position),
		};
	}

	/// <summary>
	/// Init has already derived the end point from the saved start and target, so only the current
	/// waypoint and position are restored here.
	/// </summary>
	public override void ApplySave(WeatherSaveSchema.ActiveWeatherObject schema)
	{
        _currTargetPoint = schema.CurrentTargetPosition.ToVector2();
        transform.position = schema.CurrentPosition.ToVector2();
	}
}
