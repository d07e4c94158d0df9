// Stand-in for the UniRx library: the stream its Observe… methods return, handing on to System.Reactive.
using System;

namespace UniRx
{
	/// <summary>
	/// An observable whose Subscribe(Action) is an instance method, so a call on it resolves here
	/// in files that import only UniRx and is not ambiguous with System.Reactive's extension in
	/// files that import System as well.
	/// </summary>
	public sealed class ObservableStream<T> : IObservable<T>
	{
		private readonly IObservable<T> _source;

		public ObservableStream(IObservable<T> source)
		{
			_source = source;
		}

		public IDisposable Subscribe(IObserver<T> observer) => _source.Subscribe(observer);

		public IDisposable Subscribe(Action<T> onNext) => System.ObservableExtensions.Subscribe(_source, onNext);
	}

	public static class ObserveExtensions
	{
		public static IDisposable SubscribeWithState<T, TState>(this IObservable<T> source, TState state, Action<T, TState> onNext)
		{
			return System.ObservableExtensions.Subscribe(source, x => onNext(x, state));
		}
	}
}
