// Stand-in for the Unity engine's Component, Behaviour and MonoBehaviour: parts of a GameObject, enabled state, coroutines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Component : Object
	{
		internal GameObject _gameObject;

		public GameObject gameObject => _gameObject;
		public Transform transform => _gameObject.transform;

		public T GetComponent<T>() => _gameObject.GetComponent<T>();
		public Component GetComponent(Type type) => _gameObject.GetComponent(type);
		public T GetComponentInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentInChildren<T>(includeInactive);
		public T GetComponentInParent<T>(bool includeInactive = false) => _gameObject.GetComponentInParent<T>(includeInactive);
		public T[] GetComponents<T>() => _gameObject.GetComponents<T>();
		public void GetComponents<T>(List<T> results) => _gameObject.GetComponents(results);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentsInChildren<T>(includeInactive);
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) => _gameObject.GetComponentsInChildren(includeInactive, results);
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => _gameObject.SendMessage(methodName, value, options);
	}

	public partial class Behaviour : Component
	{
		internal bool _enabled = true;
		internal bool _awoken;
		internal bool _live;
		internal bool _started;

		public bool enabled
		{
			get => _enabled;
			set
			{
				if (_enabled == value)
					return;
				_enabled = value;
				if (!value)
					Engine.Disable(this);
				else if (Engine.Suspended)
					Engine.Defer(gameObject);
				else
					Engine.Enable(this);
			}
		}
	}

	public partial class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			return Coroutines.Start(this, routine);
		}

		public void StopCoroutine(Coroutine routine) => Coroutines.Stop(routine);
		public void StopCoroutine(IEnumerator routine) => Coroutines.Stop(this, routine);
		public void StopAllCoroutines() => Coroutines.StopAll(this);
	}
}
