// Stand-in for the Unity engine's serialization rules: which fields are serialized, default filling and Instantiate's field copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Serializer
	{
		/// <summary>
		/// Unity's serialization depth limit is 10; this stub's fill and copy stop once depth
		/// passes 7.
		/// </summary>
		const int MaxDepth = 7;
		static readonly Dictionary<(Type, bool), FieldInfo[]> FieldCache = new Dictionary<(Type, bool), FieldInfo[]>();
		static readonly Assembly EngineAssembly = typeof(Object).Assembly;

		internal static object NewInstance(Type type)
		{
			var ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(type);
		}

		// Serialized fields: instance fields, public or [SerializeField], neither [NonSerialized] nor readonly, of a serializable type.
		// For a clone, stand-in engine components (this assembly) copy all their fields of serializable types.
		internal static FieldInfo[] Fields(Type type, bool forClone)
		{
			if (FieldCache.TryGetValue((type, forClone), out var cached))
				return cached;
			var list = new List<FieldInfo>();
			for (var t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				if (t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject) || typeof(Transform).IsAssignableFrom(t))
					continue;
				var allFields = forClone && t.Assembly == EngineAssembly && typeof(Component).IsAssignableFrom(t);
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (allFields || f.IsPublic || f.IsDefined(typeof(SerializeField))) && IsSerializable(f.FieldType))
						list.Add(f);
			}
			return FieldCache[(type, forClone)] = list.ToArray();
		}

		internal static bool IsSerializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
				return true;
			var element = ElementType(t);
			if (element != null)
				return ElementType(element) == null && IsSerializable(element);
			return IsSerializableData(t);
		}

		// A [Serializable] class or struct of the game's or the engine's (not a system collection).
		static bool IsSerializableData(Type t) =>
			t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t)
			&& !(t.Namespace ?? "").StartsWith("System") && !t.IsGenericTypeDefinition;

		static Type ElementType(Type t)
		{
			if (t.IsArray)
				return t.GetArrayRank() == 1 ? t.GetElementType() : null;
			return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
		}

		internal static void CopyFields(object source, object target, Dictionary<Object, Object> map)
		{
			foreach (var f in Fields(source.GetType(), true))
				f.SetValue(target, Copy(f.GetValue(source), map, 0));
			if (target is Object o)
				FillDefaults(o);
		}

		// A deep copy by the engine's rules: data is copied, Object references are re-pointed into the clone where they lead there.
		static object Copy(object value, Dictionary<Object, Object> map, int depth)
		{
			switch (value)
			{
				case null:
					return null;
				case Object o:
					return map.TryGetValue(o, out var mapped) ? mapped : o;
				case string _:
					return value;
			}
			var type = value.GetType();
			if (type.IsPrimitive || type.IsEnum || depth > MaxDepth)
				return depth > MaxDepth && !type.IsValueType ? null : value;
			if (value is Array array)
			{
				var copy = Array.CreateInstance(type.GetElementType(), array.Length);
				for (var i = 0; i < array.Length; i++)
					copy.SetValue(Copy(array.GetValue(i), map, depth + 1), i);
				return copy;
			}
			if (value is IList list && ElementType(type) != null)
			{
				var copy = (IList)Activator.CreateInstance(type);
				foreach (var item in list)
					copy.Add(Copy(item, map, depth + 1));
				return copy;
			}
			var fields = Fields(type, true);
			if (type.IsValueType && Array.TrueForAll(fields, f => f.FieldType.IsPrimitive || f.FieldType.IsEnum))
				return value;
			var result = type.IsValueType ? Activator.CreateInstance(type) : NewInstance(type);
			foreach (var f in fields)
				f.SetValue(result, Copy(f.GetValue(value), map, depth + 1));
			return result;
		}

		// The engine never leaves a serialized string, list, array or data class null.
		internal static void FillDefaults(object target) => Fill(target, 0);

		static void Fill(object target, int depth)
		{
			var type = target.GetType();
			if (depth > MaxDepth || type.Assembly == EngineAssembly || type.IsValueType)
				return;
			foreach (var f in Fields(type, false))
			{
				var value = f.GetValue(target);
				var ft = f.FieldType;
				if (value == null)
				{
					if (ft == typeof(string))
						value = "";
					else if (ft.IsArray)
						value = Array.CreateInstance(ft.GetElementType(), 0);
					else if (ElementType(ft) != null)
						value = Activator.CreateInstance(ft);
					else if (!typeof(Object).IsAssignableFrom(ft) && !ft.IsValueType && !ft.IsPrimitive && depth < MaxDepth)
						value = NewInstance(ft);
					else
						continue;
					f.SetValue(target, value);
				}
				if (value is IList items)
				{
					foreach (var item in items)
						if (item != null && !(item is Object) && !(item is string))
							Fill(item, depth + 1);
				}
				else if (!(value is Object) && !(value is string))
					Fill(value, depth + 1);
			}
		}
	}
}
