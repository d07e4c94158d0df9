// Stand-in for the Unity Input System's devices and controls: the mouse and keyboard state a run sets
// (stand-in-only SetValue, Press and Release) and the game reads.
namespace UnityEngine.InputSystem.Controls
{
	public class Vector2Control
	{
		private Vector2 _value;

		public Vector2 ReadValue() => _value;

		// Stand-in only: moves the control, e.g. the mouse pointer, in screen pixels.
		public void SetValue(Vector2 value) => _value = value;
	}

	public class ButtonControl
	{
		private int _pressFrame = -1;

		public bool isPressed { get; private set; }
		public bool wasPressedThisFrame => isPressed && _pressFrame == Time.frameCount;

		// Stand-in only: as input arrives between frames, a press counts for the next frame's
		// wasPressedThisFrame; the control stays pressed until released.
		public void Press()
		{
			isPressed = true;
			_pressFrame = Time.frameCount + 1;
		}

		public void Release() => isPressed = false;
	}
}

namespace UnityEngine.InputSystem
{
	using UnityEngine.InputSystem.Controls;

	public class Mouse
	{
		public static Mouse current { get; internal set; } = new Mouse();

		public Vector2Control position { get; } = new Vector2Control();
		public ButtonControl leftButton { get; } = new ButtonControl();
		public ButtonControl rightButton { get; } = new ButtonControl();
	}

	public class Keyboard
	{
		public static Keyboard current { get; private set; } = new Keyboard();

		public ButtonControl escapeKey { get; } = new ButtonControl();
		public ButtonControl leftShiftKey { get; } = new ButtonControl();
		public ButtonControl leftCtrlKey { get; } = new ButtonControl();

		// Called by EngineLoop.Reset: a new run starts with the pointer at the origin and nothing pressed.
		internal static void Reset()
		{
			current = new Keyboard();
			Mouse.current = new Mouse();
		}
	}
}
