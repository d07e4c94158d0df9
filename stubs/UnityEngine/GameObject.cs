// Stand-in for the Unity engine's GameObject: components, active state, layer and scene.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public sealed partial class GameObject : Object
	{
		internal readonly List<Component> _components = new List<Component>();
		internal bool _activeSelf = true;
		internal bool _isPrefab;
		internal SceneData _scene;
		Transform _transform;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			_scene = SceneManager.SceneForNewObject();
			_transform = (Transform)Attach(Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform());
			Engine.Objects.Add(this);
			foreach (var type in components)
				if (type != typeof(Transform) && type != typeof(RectTransform))
					AddComponent(type);
		}

		public Transform transform => _transform;
		public GameObject gameObject => this;
		public bool activeSelf => _activeSelf;
		public bool activeInHierarchy => _activeSelf && !_isPrefab && (_transform._parent == null || _transform._parent.gameObject.activeInHierarchy);
		/// <summary>
		/// Any int is kept here, whereas Unity accepts only layers 0 to 31 and logs an error for
		/// any other value.
		/// </summary>
		public int layer { get; set; }

		public void SetActive(bool value)
		{
			if (_activeSelf == value)
				return;
			if (_transform._parent != null && !_transform._parent.gameObject.activeInHierarchy)
				_activeSelf = value;
			else
				Engine.ChangeHierarchy(this, () => _activeSelf = value);
		}

		internal Component Attach(Component component)
		{
			component._gameObject = this;
			_components.Add(component);
			return component;
		}

		internal void SetScene(SceneData scene)
		{
			foreach (var g in Engine.Preorder(this))
				g._scene = scene;
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type componentType)
		{
			if (typeof(Transform).IsAssignableFrom(componentType))
				return componentType == typeof(RectTransform) && !(_transform is RectTransform) ? _transform = _transform.ReplaceWith(new RectTransform()) : _transform;
			var component = Attach((Component)Serializer.NewInstance(componentType));
			Serializer.FillDefaults(component);
			if (!(component is Behaviour b))
				return component;
			if (Engine.Suspended)
				Engine.Defer(this);
			else if (activeInHierarchy)
			{
				Engine.Wake(b);
				Engine.Enable(b);
			}
			return component;
		}

		public T GetComponent<T>()
		{
			foreach (var c in _components)
				if (c is T t)
					return t;
			return default;
		}

		public Component GetComponent(Type type)
		{
			foreach (var c in _components)
				if (type.IsInstanceOfType(c))
					return c;
			return null;
		}

		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			GetComponents(list);
			return list.ToArray();
		}

		public void GetComponents<T>(List<T> results)
		{
			results.Clear();
			foreach (var c in _components)
				if (c is T t)
					results.Add(t);
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			var all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default;
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			GetComponentsInChildren(includeInactive, list);
			return list.ToArray();
		}

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
		{
			results.Clear();
			foreach (var g in Engine.Preorder(this))
				if (includeInactive || g.activeInHierarchy)
					foreach (var c in g._components)
						if (c is T t)
							results.Add(t);
		}

		public T GetComponentInParent<T>(bool includeInactive = false)
		{
			for (var t = _transform; t != null; t = t._parent)
				if (includeInactive || t.gameObject.activeInHierarchy)
					foreach (var c in t.gameObject._components)
						if (c is T found)
							return found;
			return default;
		}

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			var received = false;
			if (activeInHierarchy)
				foreach (var c in _components.ToArray())
					if (c is MonoBehaviour mb && !mb._destroyed)
						received |= Engine.Send(mb, methodName, value, true);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
	}

	public enum SendMessageOptions
	{
		RequireReceiver,
		DontRequireReceiver,
	}
}
