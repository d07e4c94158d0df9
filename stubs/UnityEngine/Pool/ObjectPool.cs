// Stand-in for the Unity engine's ObjectPool<T>: a stack of released items with create / get / release / destroy callbacks.
using System;
using System.Collections.Generic;

namespace UnityEngine.Pool
{
	/// <summary>
	/// Unity's IObjectPool also has CountInactive and Get(out PooledObject&lt;T&gt;), which this
	/// stub lacks.
	/// </summary>
	public interface IObjectPool<T> where T : class
	{
		T Get();
		void Release(T element);
		void Clear();
	}

	public class ObjectPool<T> : IObjectPool<T> where T : class
	{
		private readonly Stack<T> _stack;
		private readonly Func<T> _createFunc;
		private readonly Action<T> _actionOnGet;
		private readonly Action<T> _actionOnRelease;
		private readonly Action<T> _actionOnDestroy;
		private readonly bool _collectionCheck;
		private readonly int _maxSize;

		public ObjectPool(Func<T> createFunc, Action<T> actionOnGet = null, Action<T> actionOnRelease = null, Action<T> actionOnDestroy = null,
			bool collectionCheck = true, int defaultCapacity = 10, int maxSize = 10000)
		{
			if (maxSize <= 0)
			{
				throw new ArgumentException("Max Size must be greater than 0", nameof(maxSize));
			}

			_stack = new Stack<T>(defaultCapacity);
			_createFunc = createFunc ?? throw new ArgumentNullException(nameof(createFunc));
			_actionOnGet = actionOnGet;
			_actionOnRelease = actionOnRelease;
			_actionOnDestroy = actionOnDestroy;
			_collectionCheck = collectionCheck;
			_maxSize = maxSize;
		}

		public T Get()
		{
			var element = _stack.Count == 0 ? _createFunc() : _stack.Pop();

			_actionOnGet?.Invoke(element);
			return element;
		}

		public void Release(T element)
		{
			// Unity runs this check only in the Editor; this stub runs it whenever collectionCheck
			// is true.
			if (_collectionCheck && _stack.Contains(element))
			{
				throw new InvalidOperationException("Trying to release an object that has already been released to the pool.");
			}

			_actionOnRelease?.Invoke(element);
			if (_stack.Count < _maxSize)
			{
				_stack.Push(element);
			}
			else
			{
				_actionOnDestroy?.Invoke(element);
			}
		}

		public void Clear()
		{
			foreach (var element in _stack)
			{
				_actionOnDestroy?.Invoke(element);
			}

			_stack.Clear();
		}
	}
}
