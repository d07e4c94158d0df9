// Stand-in for the Unity engine's UnityEvent and UnityAction: runtime listeners called in order when invoked.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public abstract class UnityEventBase
	{
		// Runtime listeners are not serialized, so a clone starts without them, as in the engine.
		[NonSerialized] private List<Delegate> _listeners;

		protected List<Delegate> Listeners => _listeners ??= new List<Delegate>();

		protected void Add(Delegate call) => Listeners.Add(call);
		protected void Remove(Delegate call) => Listeners.Remove(call);
		public void RemoveAllListeners() => Listeners.Clear();

		// A copy is walked, so a listener may add or remove listeners while the event runs.
		protected Delegate[] Calls => Listeners.ToArray();
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) => Add(call);
		public void RemoveListener(UnityAction call) => Remove(call);

		public void Invoke()
		{
			foreach (var call in Calls)
			{
				((UnityAction)call)();
			}
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) => Add(call);
		public void RemoveListener(UnityAction<T0> call) => Remove(call);

		public void Invoke(T0 arg0)
		{
			foreach (var call in Calls)
			{
				((UnityAction<T0>)call)(arg0);
			}
		}
	}
}
