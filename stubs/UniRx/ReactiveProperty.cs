// Stand-in for the UniRx library: ReactiveProperty, a value holder the game polls with ObserveEveryValueChanged.
namespace UniRx
{
	public class ReactiveProperty<T>
	{
		public T Value { get; set; }
	}
}
