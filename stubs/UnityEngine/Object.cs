// Stand-in for the Unity engine's Object: identity, fake-null after Destroy, Instantiate, Destroy, Find.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public partial class Object
	{
		internal bool _destroyed;
		string _name = "";

		public string name
		{
			get => this is Component c && !ReferenceEquals(c._gameObject, null) ? c._gameObject._name : _name;
			set
			{
				if (this is Component c && !ReferenceEquals(c._gameObject, null))
					c._gameObject._name = value;
				else
					_name = value;
			}
		}

		/// <summary>
		/// The ID is the runtime's object hash, which is not guaranteed to be unique between
		/// objects, unlike Unity's instance IDs.
		/// </summary>
		public int GetInstanceID() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);

		static bool IsAlive(Object o) => !ReferenceEquals(o, null) && !o._destroyed;

		// The engine's fake null: a destroyed object compares equal to null and converts to false.
		public static bool operator ==(Object a, Object b)
		{
			if (ReferenceEquals(a, b))
				return true;
			if (ReferenceEquals(a, null))
				return !IsAlive(b);
			if (ReferenceEquals(b, null))
				return !IsAlive(a);
			return false;
		}

		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => IsAlive(o);
		public override bool Equals(object other) => other is Object o ? this == o : other == null && !IsAlive(this);
		public override int GetHashCode() => GetInstanceID();
		public override string ToString() => name + " (" + GetType().FullName + ")";

		public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, false, null);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, false, null);
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Clone(original, parent, worldPositionStays, null);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, null, false, (position, rotation));
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Clone(original, parent, false, (position, rotation));

		static Object Clone(Object original, Transform parent, bool worldPositionStays, (Vector3 position, Quaternion rotation)? pose)
		{
			if (!IsAlive(original))
				throw new ArgumentException("The Object you want to instantiate is null.");
			if (original is ScriptableObject so)
				return ScriptableObject.Clone(so);
			var source = original is Component component ? component.gameObject : original as GameObject;
			if (source == null)
			{
				var copy = (Object)Serializer.NewInstance(original.GetType());
				Serializer.CopyFields(original, copy, new Dictionary<Object, Object>());
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>();
			Engine.Suspend();
			try
			{
				var root = CloneTree(source, map);
				foreach (var pair in map)
					if (pair.Key is Component src && !(src is Transform))
						Serializer.CopyFields(src, pair.Value, map);
				root.name = source.name + "(Clone)";
				var t = root.transform;
				if (parent != null)
					t.SetParent(parent, false);
				if (pose.HasValue)
					t.SetPositionAndRotation(pose.Value.position, pose.Value.rotation);
				else if (parent == null || worldPositionStays)
					t.SetPositionAndRotation(source.transform.position, source.transform.rotation);
				foreach (var g in Engine.Preorder(root))
					Engine.Defer(g);
				return map[original];
			}
			finally
			{
				Engine.Resume();
			}
		}

		static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
		{
			var clone = new GameObject(source.name, source.transform is RectTransform ? typeof(RectTransform) : typeof(Transform))
			{
				layer = source.layer,
			};
			clone._activeSelf = source._activeSelf;
			map[source] = clone;
			map[source.transform] = clone.transform;
			clone.transform.CopyLayout(source.transform);
			foreach (var c in source._components)
			{
				if (c is Transform)
					continue;
				var copy = clone.Attach((Component)Serializer.NewInstance(c.GetType()));
				if (c is Behaviour b)
					((Behaviour)copy)._enabled = b._enabled;
				map[c] = copy;
			}
			foreach (var child in source.transform._children)
				CloneTree(child.gameObject, map).transform.SetParent(clone.transform, false);
			return clone;
		}

		public static void Destroy(Object obj) => Destroy(obj, 0f);

		public static void Destroy(Object obj, float t)
		{
			if (IsAlive(obj))
				EngineLoop.QueueDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);

		public static void DontDestroyOnLoad(Object target)
		{
			var go = target is Component c ? c.gameObject : target as GameObject;
			if (go == null)
				return;
			if (go.transform.parent != null)
			{
				Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
				return;
			}
			go.SetScene(SceneManager.DontDestroyScene);
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			var all = FindObjectsOfType<T>();
			return all.Length > 0 ? all[0] : null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			var found = new List<T>();
			foreach (var go in Engine.Objects)
			{
				if (go._destroyed || go._scene == null || !go._scene.IsLoaded || !go.activeInHierarchy)
					continue;
				if (go is T g)
					found.Add(g);
				foreach (var c in go._components)
					if (c is T t)
						found.Add(t);
			}
			foreach (var asset in Engine.Assets)
				if (asset is T t)
					found.Add(t);
			return found.ToArray();
		}
	}
}
