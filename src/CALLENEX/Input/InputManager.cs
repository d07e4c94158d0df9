/*
 * Turns player input into camera panning, dragging and zooming, game-speed changes, quick save and
 * load, and opening or closing windows. Handlers that carry a value store a movement vector or act
 * at once, and Update applies the stored keyboard, screen-edge and trackpad vectors every frame
 * using unscaled time. Init must run before any handler, because it supplies the camera and UI
 * managers, resolves the UI layer and subscribes the trackpad callback that OnDisable removes. Two
 * static flags, set through BlockInput and AllowUIInput, are shared by every instance and gate
 * nearly every handler. Distance accumulated by dragging and panning decides whether a build-menu
 * request still counts as a click.
 */
using GameAnalyticsSDK;
using CALLENEX.Data;
using CALLENEX.UI;
using System.Collections.Generic;
using System.Linq;
using Tokyo;
using Tokyo.Math;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;

namespace CALLENEX.Input
{
	public class InputManager : MonoBehaviour,
		IMPTService
	{
		// Static.
		private static readonly List<RaycastResult> _checkOverUIRaycastResults = new List<RaycastResult>();

		/// <summary>
		/// Static, so one BlockInput call affects every instance; only OnEscDown and OnLeftMouse
		/// can bypass it, and only while UI input is allowed.
		/// </summary>
		private static bool _isBlocked = false;
		/// <summary>
		/// Read only by OnEscDown and OnLeftMouse, letting those two run while input is blocked.
		/// </summary>
		private static bool _isAllowUIInput = false;

		// Static.
		private const float CAMERA_ZOOM_SPEED = 100f;
		/// <summary>
		/// Peak keyboard and edge pan speed, reached when _panFactor reaches 1; it is multiplied by
		/// unscaled delta time, so panning still works when game time is scaled down.
		/// </summary>
		private const float CAMERA_KEYBOARD_MOVE_SPEED = 24f;
		private const float TRACKPAD_MOVE_SPEED = 1.5f;
		private const float TRACKPAD_ZOOM_SPEED = 65f;
		/// <summary>
		/// While the zoom lock is on, a trackpad move whose magnitude is below this releases it.
		/// </summary>
		private const float TRACKPAD_AFTER_ZOOM_UNLOCK_THRESHOLD = 5f;

		/// <summary>
		/// Width in pixels of the strip along each screen edge that triggers edge panning.
		/// </summary>
		private const float SCREEN_EDGE_BORDER_THICKNESS = 5f;
		/// <summary>
		/// Seconds for _panFactor to climb from 0 to 1; at 60 fps it rises by about 0.033 per frame
		/// and tops out after about 30 frames.
		/// </summary>
		private const float CAMERA_MOVE_TIME_TO_MAX_SPEED = 0.5f;

		/// <summary>
		/// Accumulated drag distance below which a build-menu request is still accepted.
		/// </summary>
		private const float BUILD_MENU_INPUT_THRESHOLD = 0.5f;

		// Serialized variables.
		[SerializeField] private GameRuntime _gameRuntime;
		/// <summary>
		/// Its IsEnabled value picks the active zoom path: the wheel when off, the trackpad when
		/// on.
		/// </summary>
		[SerializeField] private Setting _enableTrackpadSettings;

		// Private variables.
		private bool _isDragStarted;
		/// <summary>
		/// Screen point and camera position captured when a drag starts; HandleDrag measures from
		/// these rather than frame to frame.
		/// </summary>
		private Vector3 _startDragPosition;
		private Vector3 _startCameraPos;

		/// <summary>
		/// Sum of drag and pan movement since the last StartDrag or OnStopDragCamera.
		/// </summary>
		private Vector2 _dragDistance;
		private Vector2 _panMovement;
		/// <summary>
		/// _panSpeed is computed at the end of a pan frame and used by the next one; _panFactor
		/// stays within 0 to 1.
		/// </summary>
		private float _panSpeed;
		private float _panFactor;

		/// <summary>
		/// Set by trackpad zoom; while true, trackpad movement is ignored so zoom gestures do not
		/// also pan.
		/// </summary>
		private bool _isTrackpadZoomActive;

		// Input variables.
		private Vector2 _cameraKeyboardMoveVector = Vector2.zero;
		private Vector2 _cameraMouseMoveVector = Vector2.zero;
		private Vector2 _cameraTrackpadMoveVector = Vector2.zero;

		// Dependency variables.
		private CameraManager _cameraManager;
		private UIManager _uiManager;

		[SerializeField, Space] private InputActionAsset _inputActionAsset;
		/// <summary>
		/// Static because IsMouseOverUI is static; it stays 0 until Init runs.
		/// </summary>
		private static int _uiLayerIndex = 0;
		/// <summary>
		/// Armed by OnStartDragCamera and cleared the first time a drag passes the threshold, so
		/// each drag closes at most one window.
		/// </summary>
		private bool _isNeedCloseCurrentWindow = false;

		// Static getter -----------------------------------------------------------------------------
		private static bool IsMouseOverUI
		{
			// Raycasts every event-system raycaster at the cursor and reports a hit if any
			// result's object is on the UI layer.
			get
			{
				PointerEventData eventData = new PointerEventData(EventSystem.current)
				{
					position = MouseScreenPosition
				};

				EventSystem.current.RaycastAll(eventData, _checkOverUIRaycastResults);

				return _checkOverUIRaycastResults.Count(i => i.gameObject.layer == _uiLayerIndex) > 0;
			}
		}

		private static bool IsMouseInsideGameView
		{
			get
			{
				// The edges count as inside, so x equal to Screen.width is still in the view.
				if (MouseScreenPosition.x < 0f ||
					MouseScreenPosition.x > Screen.width ||
					MouseScreenPosition.y < 0f ||
					MouseScreenPosition.y > Screen.height) {

					return false;
				}

				return true;
			}
		}

		public static Vector3 MouseWorldPosition
		{
			get
			{
				// Depth is zeroed afterwards, so the result always lies on the z = 0 plane.
				var position = ServiceLocator.Current.Get<CameraManager>().MainCamera.ScreenToWorldPoint(MouseScreenPosition);
				position.z = 0f;

				return position;
			}
		}
		public static Vector3 MouseScreenPosition => Mouse.current.position.ReadValue();

		/// <summary>
		/// For example, a distance of (0.3, 0.3) has magnitude about 0.42, which is below 0.5, so
		/// the menu is allowed.
		/// </summary>
		private bool IsShowConstructionMenuAvailable => _dragDistance.magnitude < BUILD_MENU_INPUT_THRESHOLD;

		public InputManager Init(CameraManager cameraManager, UIManager uiManager)
		{
			_cameraManager = cameraManager;
			_uiManager = uiManager;

			// Layer lookups by name are resolved once here; the value is static, so the last Init
			// call wins.
			_uiLayerIndex = LayerMask.NameToLayer("UI");

			// Additional handlers.
			_inputActionAsset.FindActionMap("Player").FindAction("CameraMoveTrackpad").performed += OnCameraMoveTrackpadPerformed;

			// Returns itself so the call can be chained.
			return this;
		}

		private void OnDisable()
		{
			// Removes the callback added in Init, so a disabled object stops receiving trackpad
			// events.
			_inputActionAsset.FindActionMap("Player").FindAction("CameraMoveTrackpad").performed -= OnCameraMoveTrackpadPerformed;
		}

		private void OnCameraMoveTrackpadPerformed(InputAction.CallbackContext context)
		{
			// A settling movement ends the zoom lock: (3, 3) has magnitude 4.24 and unlocks, while
			// (4, 4) has magnitude 5.66 and keeps it.
			if (_isTrackpadZoomActive) {

				if (context.ReadValue<Vector2>().magnitude < TRACKPAD_AFTER_ZOOM_UNLOCK_THRESHOLD) {

					_isTrackpadZoomActive = false;
				}
			}
		}

		// Input events.
		public void OnCameraMoveKeyboard(InputValue inputValue)
		{
			if (_isBlocked) {

				return;
			}

			// Stored rather than applied, so a held key keeps panning each frame until a new value
			// arrives.
			_cameraKeyboardMoveVector = inputValue.Get<Vector2>();
		}

		public void OnCameraMoveTrackpad(InputValue inputValue)
		{
			if (_isBlocked || _enableTrackpadSettings.IsEnabled == false) {

				return;
			}

			// Cleared before the lock check, so a locked gesture stops the camera instead of
			// replaying the last vector.
			_cameraTrackpadMoveVector = Vector2.zero;

			var movingData = inputValue.Get<Vector2>();

			if (_isTrackpadZoomActive) {

				return;
			}

			_cameraTrackpadMoveVector = movingData;
		}

		public void OnCameraMoveMouse(InputValue inputValue)
		{
			// Reset first, so blocking, losing focus or leaving an edge stops edge panning.
			_cameraMouseMoveVector = Vector2.zero;

			if (_isBlocked || Application.isFocused == false) {

				return;
			}

			var position = inputValue.Get<Vector2>();

			if (IsMouseInsideGameView == false) {

				return;
			}

			// Each edge check is independent, so a corner adds two directions; the top-left corner
			// gives (-1, 1), which is normalized later.
			if (position.y >= (Screen.height - SCREEN_EDGE_BORDER_THICKNESS)) {

				_cameraMouseMoveVector += Vector2.up;
			}

			if (position.y <= SCREEN_EDGE_BORDER_THICKNESS) {

				_cameraMouseMoveVector += Vector2.down;
			}

			if (position.x <= SCREEN_EDGE_BORDER_THICKNESS) {

				_cameraMouseMoveVector += Vector2.left;
			}

			if (position.x >= (Screen.width - SCREEN_EDGE_BORDER_THICKNESS)) {

				_cameraMouseMoveVector += Vector2.right;
			}
		}

		public void OnQuickSave()
		{
			if (_isBlocked) {

				return;
			}

			SaveManager.Save();
		}
		public void OnQuickLoad()
		{
			if (_isBlocked) {

				return;
			}

			MBSingletonDD<GameManager>.Instance().LoadFromSave();
		}

		public void OnOpenBuildMenu()
		{
			if (_isBlocked) {

				return;
			}

			// A request that arrives after a real drag or pan is ignored, so releasing a drag does
			// not open the menu.
			if (IsShowConstructionMenuAvailable) {

				_uiManager.OpenWindow(WindowType.BuildMenu);
			}
		}
		public void OnOpenResearchWindow()
		{
			if (_isBlocked) {

				return;
			}

			_uiManager.OpenResearchWindow();
		}

		public void OnEscDown()
		{
			// Allowing UI input overrides the block here.
			if (_isAllowUIInput == false && _isBlocked) {

				return;
			}

			// Escape closes the current window if there is one; otherwise it opens the pause menu
			// and asks for the game to pause.
			if (_uiManager.HasOpenedWindow) {

				_uiManager.CloseCurrentWindow();
			}
			else {

				_uiManager.OpenWindow(WindowType.PauseMenu, new UIBaseWindowParams()
				{
					IsGameNeedPause = true
				});
			}
		}

		public void OnCameraZoom(InputValue inputValue)
		{
			// Wheel zoom runs only when the trackpad setting is off, and trackpad zoom only when
			// it is on, so exactly one path is active.
			if (_isBlocked || IsMouseOverUI || _enableTrackpadSettings.IsEnabled) {

				return;
			}

			CameraZoom(inputValue.Get<Vector2>().y, CAMERA_ZOOM_SPEED);
		}
		public void OnCameraZoomTrackpad(InputValue inputValue)
		{
			if (_isBlocked || IsMouseOverUI || _enableTrackpadSettings.IsEnabled == false) {

				return;
			}

			// The sign is inverted compared with the wheel, and the lock stops panning during the
			// gesture.
			_isTrackpadZoomActive = true;
			CameraZoom(-inputValue.Get<Vector2>().y, TRACKPAD_ZOOM_SPEED);
		}

		public void OnSetGameSpeed1()
		{
			// Speed keys are ignored while a pausing window is open.
			if (_isBlocked || _uiManager.HasOpenedPausedWindow) {

				return;
			}

			_gameRuntime.SetGameSpeed(DataManager.GameSpeedStatuses.Speed1x);
		}
		public void OnSetGameSpeed2()
		{
			if (_isBlocked || _uiManager.HasOpenedPausedWindow) {

				return;
			}

			_gameRuntime.SetGameSpeed(DataManager.GameSpeedStatuses.Speed2x);
		}
		public void OnSetGameSpeed3()
		{
			if (_isBlocked || _uiManager.HasOpenedPausedWindow) {

				return;
			}

			_gameRuntime.SetGameSpeed(DataManager.GameSpeedStatuses.Speed3x);
		}
		public void OnPauseGameSpeed()
		{
			if (_isBlocked || _uiManager.HasOpenedPausedWindow) {

				return;
			}

			// Acts as a toggle: pauses when running, or restores the speed in effect before the
			// pause.
			if (_gameRuntime.CurrentGameSpeed != DataManager.GameSpeedStatuses.Pause) {

				_gameRuntime.SetGameSpeed(DataManager.GameSpeedStatuses.Pause);
			}
			else {

				_gameRuntime.SetGameSpeed(_gameRuntime.PreviousGameSpeed);
			}
		}

		public void OnLeftMouse(InputValue inputValue)
		{
			if (_isAllowUIInput == false && _isBlocked) {

				return;
			}

			// Clicks over UI or with left Ctrl held are ignored; a press in the world closes the
			// current window.
			if (IsMouseOverUI || Keyboard.current.leftCtrlKey.isPressed) {

				return;
			}

			if (inputValue.isPressed) {

				_uiManager.CloseCurrentWindow();
			}
		}
		public void OnStartDragCamera()
		{
			if (_isBlocked || IsMouseOverUI) {

				return;
			}

			// Arms a window close that OnDragCamera carries out once the drag passes the
			// threshold.
			_isNeedCloseCurrentWindow = true;

			StartDrag();
		}
		public void OnDragCamera(InputValue inputValue)
		{
			// Being over UI blocks only a drag that has not started yet, so a drag moving onto UI
			// continues.
			if (_isBlocked || (IsMouseOverUI && _isDragStarted == false)) {

				return;
			}

			var deltaMove = inputValue.Get<Vector2>();

			HandleDrag(deltaMove);

			if (IsShowConstructionMenuAvailable == false && _isNeedCloseCurrentWindow) {

				_isNeedCloseCurrentWindow = false;

				_uiManager.CloseCurrentWindow();
			}
		}
		public void OnStopDragCamera()
		{
			// Not gated by the block flag, so a drag always ends cleanly.
			_isDragStarted = false;
			_dragDistance = Vector2.zero;
		}

		// Methods.
		private void Update()
		{
			// Keyboard and edge pan run first, then trackpad pan; both can move the camera in the
			// same frame.
			HandleKeyboardMouseCameraMove();
			HandleTrackpadCameraMove();
		}

		private void StartDrag()
		{
			_startDragPosition = MouseScreenPosition;
			_startCameraPos = _cameraManager.VirtualCameraPosition;

			_dragDistance = Vector2.zero;

			_isDragStarted = true;
		}
		private void HandleDrag(Vector2 dragDelta)
		{
			if (_isDragStarted == false) {

				StartDrag();
			}

			var endDragPosition = MouseWorldPosition;

			// Both screen points are converted with the current camera, and the difference is
			// added to the starting position. With the start camera at (0,0), a drag start at
			// (2,1) and the mouse now at (3,1), the camera moves to (-1,0), so the grabbed point
			// stays under the cursor.
			var moveVector = _cameraManager.MainCamera.ScreenToWorldPoint(_startDragPosition) - endDragPosition;
			moveVector += _startCameraPos;

			_cameraManager.SetCameraPosition(moveVector);

			// The pixel delta is divided by WorldToPixel before it is added, and that scaled sum
			// is what gets compared against the 0.5 threshold.
			_dragDistance += (dragDelta / _cameraManager.WorldToPixel);
		}

		private void HandleKeyboardMouseCameraMove()
		{
			if (_isBlocked) {

				return;
			}

			// Leaving the view resets acceleration, so panning after re-entry starts slowly again.
			if (IsMouseInsideGameView == false) {

				_panFactor = 0f;

				return;
			}

			var directionVector = _cameraKeyboardMoveVector + _cameraMouseMoveVector;

			// Normalizing keeps diagonals from moving faster: (1,1) becomes about (0.707, 0.707).
			directionVector.Normalize();

			// With no direction the method returns here without moving; _panFactor and _panSpeed
			// keep their values.
			if (Mathf.Approximately(directionVector.magnitude, 0f)) {

				return;
			}

			// Smooth start and end of acceleration.
			var isCameraMove = Mathf.Approximately(directionVector.magnitude, 0f) == false;

			_panMovement = isCameraMove ? directionVector : _panMovement;

			// _panSpeed still holds the previous frame's value, which is 0 before the first pan.
			var horizontalMove = _panMovement * (_panSpeed * Time.unscaledDeltaTime);

			// Panning also adds to drag distance, so it too can suppress the build menu.
			_dragDistance += horizontalMove;
			_cameraManager.MoveCameraWith(horizontalMove);

			// The eased speed is SineIn(_panFactor) × 24; it reaches the full 24 once the factor
			// hits 1 after 0.5 s.
			_panFactor = isCameraMove ? _panFactor + Time.unscaledDeltaTime / CAMERA_MOVE_TIME_TO_MAX_SPEED :
										_panFactor - Time.unscaledDeltaTime / CAMERA_MOVE_TIME_TO_MAX_SPEED;
			_panFactor = Mathf.Clamp01(_panFactor);

			_panSpeed = isCameraMove ? TokyoEasings.Ease(_panFactor, EaseType.SineIn) * CAMERA_KEYBOARD_MOVE_SPEED :
									   TokyoEasings.Ease(_panFactor, EaseType.SineOut) * CAMERA_KEYBOARD_MOVE_SPEED;
		}
		private void HandleTrackpadCameraMove()
		{
			if (_enableTrackpadSettings.IsEnabled == false) {

				return;
			}

			if (_isBlocked) {

				return;
			}

			if (IsMouseInsideGameView == false) {

				// This resets the same _panFactor that keyboard panning uses.
				_panFactor = 0f;

				return;
			}

			// For example, a trackpad vector of (10, 0) at 60 fps moves the camera by 10 × 1.5 /
			// 60 = 0.25 per frame.
			_cameraManager.MoveCameraWith(_cameraTrackpadMoveVector * (TRACKPAD_MOVE_SPEED * Time.unscaledDeltaTime));
		}

		private void CameraZoom(float delta, float speed)
		{
			if (_isBlocked) {

				return;
			}

			// Zero deltas are skipped, so the orthographic size is never touched without input.
			if (Mathf.Abs(delta) <= float.Epsilon) {

				return;
			}

			// Only the sign is used, so each event changes the size by speed × delta time whatever
			// its magnitude; a wheel-up at 60 fps with speed 100 shrinks the size by about 1.67.
			var sign = Mathf.Sign(delta);
			var step = sign * Time.unscaledDeltaTime * speed;

			_cameraManager.SetOrthographicSize(_cameraManager.MainCamera.orthographicSize - step);
		}

		// API methods.
		public static void BlockInput(bool isBlocked)
		{
			_isBlocked = isBlocked;
		}

		public static void AllowUIInput(bool isAllow)
		{
			_isAllowUIInput = isAllow;
		}
	}
}
