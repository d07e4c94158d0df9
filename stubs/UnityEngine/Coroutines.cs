// Stand-in for the Unity engine's coroutines: Coroutine, the yield instructions and AsyncOperation, run by the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour Owner;
		internal IEnumerator Routine;
		internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
		internal object Waiting;
		internal float ResumeTime;
		internal int ResumeFrame;
		internal bool Done;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float Seconds;
		public WaitForSeconds(float seconds) { Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public virtual void Reset() { }
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		float _waitUntil = -1f;

		public WaitForSecondsRealtime(float time) { waitTime = time; }

		public float waitTime { get; set; }

		public override bool keepWaiting
		{
			get
			{
				if (_waitUntil < 0f)
					_waitUntil = Time.realtimeSinceStartup + waitTime;
				if (Time.realtimeSinceStartup < _waitUntil)
					return true;
				_waitUntil = -1f;
				return false;
			}
		}
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> _predicate;
		public WaitUntil(Func<bool> predicate) { _predicate = predicate; }
		public override bool keepWaiting => !_predicate();
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> _predicate;
		public WaitWhile(Func<bool> predicate) { _predicate = predicate; }
		public override bool keepWaiting => _predicate();
	}

	public class AsyncOperation : YieldInstruction
	{
		Action<AsyncOperation> _completed;

		public bool isDone { get; private set; }
		public float progress { get; internal set; }
		public bool allowSceneActivation { get; set; } = true;

		// A handler added after completion is called at once, as the engine does.
		public event Action<AsyncOperation> completed
		{
			add
			{
				if (isDone)
					value?.Invoke(this);
				else
					_completed += value;
			}
			remove => _completed -= value;
		}

		internal void Complete()
		{
			progress = 1f;
			isDone = true;
			_completed?.Invoke(this);
		}
	}

	internal static class Coroutines
	{
		static readonly List<Coroutine> Running = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			var co = new Coroutine { Owner = owner, Routine = routine };
			co.Stack.Push(routine);
			Running.Add(co);
			Advance(co);
			return co;
		}

		internal static void Stop(Coroutine co)
		{
			if (co == null)
				return;
			co.Done = true;
			Running.Remove(co);
		}

		internal static void Stop(MonoBehaviour owner, IEnumerator routine) => Stop(Running.Find(c => c.Owner == owner && c.Routine == routine));

		internal static void StopAll(MonoBehaviour owner)
		{
			foreach (var co in Running.FindAll(c => ReferenceEquals(c.Owner, owner)))
				Stop(co);
		}

		internal static void Clear() => Running.Clear();

		// Runs every coroutine whose wait is over; endOfFrame runs those waiting for WaitForEndOfFrame.
		internal static void Tick(bool endOfFrame)
		{
			foreach (var co in Running.ToArray())
			{
				if (co.Done || (co.Waiting is WaitForEndOfFrame) != endOfFrame || !Ready(co))
					continue;
				Advance(co);
			}
		}

		static bool Ready(Coroutine co)
		{
			switch (co.Waiting)
			{
				case WaitForEndOfFrame _:
					return true;
				case WaitForSeconds _:
					return Time.time >= co.ResumeTime && Time.frameCount > co.ResumeFrame;
				case Coroutine other:
					return other.Done;
				case AsyncOperation operation:
					return operation.isDone;
				default:
					return Time.frameCount > co.ResumeFrame;
			}
		}

		static void Advance(Coroutine co)
		{
			co.Waiting = null;
			while (!co.Done)
			{
				var top = co.Stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Stop(co);
					return;
				}
				if (co.Done)
					return;
				if (!moved)
				{
					co.Stack.Pop();
					if (co.Stack.Count == 0)
						Stop(co);
					continue;
				}
				var yielded = top.Current;
				if (yielded is IEnumerator nested)
				{
					co.Stack.Push(nested);
					continue;
				}
				co.Waiting = yielded;
				co.ResumeFrame = Time.frameCount;
				if (yielded is WaitForSeconds wait)
					co.ResumeTime = Time.time + wait.Seconds;
				return;
			}
		}
	}
}
