// Stand-in for the Unity engine's ScriptableObject: a data asset (loaded by Resources or made by CreateInstance).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

		public static ScriptableObject CreateInstance(Type type)
		{
			var so = New(type);
			Serializer.FillDefaults(so);
			Awaken(so);
			return so;
		}

		// Made without messages: a load calls Awaken once its whole file is read.
		internal static ScriptableObject New(Type type)
		{
			var so = (ScriptableObject)Serializer.NewInstance(type);
			Engine.Assets.Add(so);
			return so;
		}

		internal static void Awaken(ScriptableObject so)
		{
			Engine.Send(so, "Awake");
			Engine.Send(so, "OnEnable");
		}

		internal static ScriptableObject Clone(ScriptableObject original)
		{
			var copy = New(original.GetType());
			Serializer.CopyFields(original, copy, new Dictionary<Object, Object> { [original] = copy });
			Serializer.FillDefaults(copy);
			copy.name = original.name + "(Clone)";
			Awaken(copy);
			return copy;
		}
	}
}
