// Stand-in for the UniRx library: CompositeDisposable and AddTo.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
	public sealed class CompositeDisposable : IDisposable
	{
		private readonly List<IDisposable> _disposables = new List<IDisposable>();
		private bool _isDisposed;

		/// <summary>
		/// Once the composite is disposed, whatever is added is disposed at once.
		/// </summary>
		public void Add(IDisposable item)
		{
			if (_isDisposed)
			{
				item.Dispose();
				return;
			}

			_disposables.Add(item);
		}

		/// <summary>
		/// Disposes the current items and stays usable.
		/// </summary>
		public void Clear()
		{
			var items = _disposables.ToArray();
			_disposables.Clear();
			foreach (var item in items)
			{
				item.Dispose();
			}
		}

		public void Dispose()
		{
			_isDisposed = true;
			Clear();
		}
	}

	public static class DisposableExtensions
	{
		public static T AddTo<T>(this T disposable, CompositeDisposable container) where T : IDisposable
		{
			container.Add(disposable);
			return disposable;
		}

		/// <summary>
		/// Disposed when the component's GameObject is destroyed.
		/// </summary>
		public static T AddTo<T>(this T disposable, Component gameObjectComponent) where T : IDisposable
		{
			if (gameObjectComponent == null)
			{
				disposable.Dispose();
				return disposable;
			}

			var trigger = gameObjectComponent.GetComponent<ObservableDestroyTrigger>();
			if (trigger == null)
			{
				trigger = gameObjectComponent.gameObject.AddComponent<ObservableDestroyTrigger>();
			}

			trigger.Disposables.Add(disposable);
			return disposable;
		}
	}

	/// <summary>
	/// Hidden helper component: disposes what was added to its GameObject when that is destroyed.
	/// </summary>
	public class ObservableDestroyTrigger : MonoBehaviour
	{
		internal readonly CompositeDisposable Disposables = new CompositeDisposable();

		private void OnDestroy()
		{
			Disposables.Dispose();
		}
	}
}
