// Stand-in for the UniRx library: ReactiveCollection and its add stream.
using System;
using System.Collections.ObjectModel;
using System.Reactive.Subjects;

namespace UniRx
{
	public readonly struct CollectionAddEvent<T>
	{
		public int Index { get; }
		public T Value { get; }

		public CollectionAddEvent(int index, T value)
		{
			Index = index;
			Value = value;
		}
	}

	public class ReactiveCollection<T> : Collection<T>
	{
		private readonly Subject<CollectionAddEvent<T>> _add = new Subject<CollectionAddEvent<T>>();

		/// <summary>
		/// Only inserts raise events here; UniRx also streams removes, replaces, moves and resets.
		/// </summary>
		protected override void InsertItem(int index, T item)
		{
			base.InsertItem(index, item);
			_add.OnNext(new CollectionAddEvent<T>(index, item));
		}

		public ObservableStream<CollectionAddEvent<T>> ObserveAdd() => new ObservableStream<CollectionAddEvent<T>>(_add);
	}
}
