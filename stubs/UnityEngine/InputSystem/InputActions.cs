// Stand-in for the Unity Input System's action asset, maps and actions; maps and actions are made on
// first lookup, and a run raises an action with the stand-in-only Perform.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
	public class InputActionAsset : ScriptableObject
	{
		private readonly Dictionary<string, InputActionMap> _maps = new Dictionary<string, InputActionMap>();

		public InputActionMap FindActionMap(string nameOrId, bool throwIfNotFound = false)
		{
			if (!_maps.TryGetValue(nameOrId, out var map))
			{
				map = _maps[nameOrId] = new InputActionMap();
			}

			return map;
		}
	}

	public class InputActionMap
	{
		private readonly Dictionary<string, InputAction> _actions = new Dictionary<string, InputAction>();

		public InputAction FindAction(string nameOrId, bool throwIfNotFound = false)
		{
			if (!_actions.TryGetValue(nameOrId, out var action))
			{
				action = _actions[nameOrId] = new InputAction();
			}

			return action;
		}
	}

	public class InputAction
	{
		public event Action<CallbackContext> performed;

		// Stand-in only: the action fires its performed callbacks with the value.
		public void Perform(object value) => performed?.Invoke(new CallbackContext(value));

		public readonly struct CallbackContext
		{
			private readonly object _value;

			public CallbackContext(object value)
			{
				_value = value;
			}

			public TValue ReadValue<TValue>() where TValue : struct => _value == null ? default : (TValue)_value;
		}
	}
}
