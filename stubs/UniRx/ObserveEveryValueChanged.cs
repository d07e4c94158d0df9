// Stand-in for the UniRx library: ObserveEveryValueChanged, polled once a frame after Update.
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using UnityEngine;

namespace UniRx
{
	public static class ObserveEveryValueChangedExtensions
	{
		/// <summary>
		/// Sends the current value on subscribe, then every later value that differs from the
		/// last one sent, checked after each frame's Update.
		/// </summary>
		public static ObservableStream<TProperty> ObserveEveryValueChanged<TSource, TProperty>(this TSource source, Func<TSource, TProperty> propertySelector)
			where TSource : class
		{
			return new ObservableStream<TProperty>(Observable.Create<TProperty>(observer =>
			{
				var comparer = EqualityComparer<TProperty>.Default;
				var last = propertySelector(source);
				observer.OnNext(last);

				Action check = () =>
				{
					try
					{
						var current = propertySelector(source);
						if (!comparer.Equals(current, last))
						{
							last = current;
							observer.OnNext(current);
						}
					}
					catch (Exception e)
					{
						Debug.LogException(e);
					}
				};

				EngineLoop.AfterUpdate += check;
				return Disposable.Create(() => EngineLoop.AfterUpdate -= check);
			}));
		}
	}
}
