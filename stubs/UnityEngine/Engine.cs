// Stand-in for the Unity engine's native core: object registry, activation (Awake/OnEnable/OnDisable), destruction and script messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Engine
	{
		// Every GameObject in creation order (prefab assets included); destroyed ones are dropped at the end of a frame.
		internal static readonly List<GameObject> Objects = new List<GameObject>();
		// Enabled behaviours on active objects, in the order they were enabled.
		internal static readonly List<Behaviour> Live = new List<Behaviour>();
		internal static readonly List<ScriptableObject> Assets = new List<ScriptableObject>();
		static readonly List<GameObject> Pending = new List<GameObject>();
		static readonly Dictionary<(Type, string, int), MethodInfo> Methods = new Dictionary<(Type, string, int), MethodInfo>();
		static int _suspended;

		// While suspended (a scene build or a clone in progress) Awake/OnEnable wait, in creation order.
		internal static bool Suspended => _suspended > 0;
		internal static void Suspend() => _suspended++;

		internal static void Resume()
		{
			if (--_suspended > 0)
				return;
			while (Pending.Count > 0)
			{
				var batch = Pending.ToArray();
				Pending.Clear();
				foreach (var go in batch)
					Activate(go);
			}
		}

		internal static void Clear()
		{
			Objects.Clear();
			Live.Clear();
			Pending.Clear();
			_suspended = 0;
		}

		internal static void Defer(GameObject go)
		{
			if (Pending.Count == 0 || !ReferenceEquals(Pending[Pending.Count - 1], go))
				Pending.Add(go);
		}

		internal static void Activate(GameObject go)
		{
			if (go._destroyed || !go.activeInHierarchy)
				return;
			foreach (var c in go._components.ToArray())
			{
				if (!(c is Behaviour b) || b._destroyed)
					continue;
				Wake(b);
				if (!go.activeInHierarchy)
					return;
				Enable(b);
			}
		}

		internal static void Wake(Behaviour b)
		{
			if (b._awoken)
				return;
			b._awoken = true;
			Send(b, "Awake");
		}

		internal static void Enable(Behaviour b)
		{
			if (b._live || !b._enabled || b._destroyed || !b._awoken || !b.gameObject.activeInHierarchy)
				return;
			b._live = true;
			Live.Add(b);
			Send(b, "OnEnable");
		}

		internal static void Disable(Behaviour b)
		{
			if (!b._live)
				return;
			b._live = false;
			Live.Remove(b);
			Send(b, "OnDisable");
		}

		// Runs a change to an object's hierarchy or active state and raises OnDisable/Awake/OnEnable where it changed.
		internal static void ChangeHierarchy(GameObject root, Action change)
		{
			var tree = Preorder(root);
			var before = new HashSet<GameObject>();
			foreach (var g in tree)
				if (g.activeInHierarchy)
					before.Add(g);
			change();
			foreach (var g in tree)
				if (before.Contains(g) && !g.activeInHierarchy)
					Deactivate(g);
			foreach (var g in tree)
			{
				if (before.Contains(g) || !g.activeInHierarchy)
					continue;
				if (Suspended)
					Defer(g);
				else
					Activate(g);
			}
		}

		static void Deactivate(GameObject go)
		{
			foreach (var c in go._components.ToArray())
			{
				if (!(c is Behaviour b))
					continue;
				Disable(b);
				if (b is MonoBehaviour mb)
					Coroutines.StopAll(mb);
			}
		}

		internal static List<GameObject> Preorder(GameObject root)
		{
			var list = new List<GameObject>();
			void Walk(Transform t)
			{
				list.Add(t.gameObject);
				foreach (var child in t._children)
					Walk(child);
			}
			Walk(root.transform);
			return list;
		}

		internal static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj._destroyed)
				return;
			switch (obj)
			{
				case GameObject go:
					var tree = Preorder(go);
					foreach (var g in tree)
						if (g.activeInHierarchy)
							Deactivate(g);
					foreach (var g in tree)
						foreach (var c in g._components.ToArray())
							if (c is Behaviour b && b._awoken && !b._destroyed)
								Send(b, "OnDestroy");
					go.transform.Detach();
					foreach (var g in tree)
					{
						g._destroyed = true;
						foreach (var c in g._components)
							c._destroyed = true;
					}
					break;
				case Transform t:
					Debug.LogError("Destroying the transform component is not allowed: " + t.name);
					break;
				case Component component:
					if (component is Behaviour behaviour)
					{
						Disable(behaviour);
						if (behaviour is MonoBehaviour mono)
							Coroutines.StopAll(mono);
						if (behaviour._awoken)
							Send(behaviour, "OnDestroy");
					}
					component.gameObject._components.Remove(component);
					component._destroyed = true;
					break;
				case ScriptableObject so:
					Send(so, "OnDisable");
					Send(so, "OnDestroy");
					so._destroyed = true;
					Assets.Remove(so);
					break;
				default:
					obj._destroyed = true;
					break;
			}
		}

		// Calls a script message (public or private, found by name as the engine does); a coroutine message is started.
		internal static bool Send(Object target, string message, object arg = null, bool hasArg = false)
		{
			var method = FindMethod(target.GetType(), message, hasArg ? 1 : 0) ?? (hasArg ? FindMethod(target.GetType(), message, 0) : null);
			if (method == null)
				return false;
			try
			{
				var args = method.GetParameters().Length == 1 ? new[] { arg } : null;
				var result = method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
				if (result is IEnumerator routine && target is MonoBehaviour mb)
					mb.StartCoroutine(routine);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			return true;
		}

		static MethodInfo FindMethod(Type type, string name, int parameters)
		{
			if (Methods.TryGetValue((type, name, parameters), out var found))
				return found;
			for (var t = type; t != null && found == null; t = t.BaseType)
				foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && !m.IsGenericMethod && m.GetParameters().Length == parameters)
					{
						found = m;
						break;
					}
			Methods[(type, name, parameters)] = found;
			return found;
		}

		internal static bool HasMethod(Type type, string name) => FindMethod(type, name, 0) != null;
	}
}
