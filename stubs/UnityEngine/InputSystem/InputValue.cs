// Stand-in for the Unity Input System's InputValue: the value a player-input message carries.
using System;

namespace UnityEngine.InputSystem
{
	public class InputValue
	{
		private const float PRESS_POINT = 0.5f;

		private readonly object _value;

		// Stand-in only: a run calls the game's On… message with the value the action produced.
		public InputValue(object value)
		{
			_value = value;
		}

		public TValue Get<TValue>() => _value == null ? default : (TValue)_value;

		public bool isPressed => _value switch
		{
			bool b => b,
			float f => f >= PRESS_POINT,
			_ => false
		};
	}
}
