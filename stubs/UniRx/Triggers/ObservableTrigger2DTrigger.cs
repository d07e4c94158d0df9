// Stand-in for the UniRx library: UniRx.Triggers observables for the 2D trigger messages.
using System.Reactive.Subjects;
using UnityEngine;

namespace UniRx.Triggers
{
	/// <summary>
	/// Hidden helper component: relays its GameObject's 2D trigger messages to subscribers.
	/// </summary>
	public class ObservableTrigger2DTrigger : MonoBehaviour
	{
		internal readonly Subject<Collider2D> Enter = new Subject<Collider2D>();
		internal readonly Subject<Collider2D> Exit = new Subject<Collider2D>();

		private void OnTriggerEnter2D(Collider2D other) => Enter.OnNext(other);

		private void OnTriggerExit2D(Collider2D other) => Exit.OnNext(other);
	}

	public static class ObservableTriggerExtensions
	{
		public static ObservableStream<Collider2D> OnTriggerEnter2DAsObservable(this Component component)
		{
			return new ObservableStream<Collider2D>(GetTrigger(component).Enter);
		}

		public static ObservableStream<Collider2D> OnTriggerExit2DAsObservable(this Component component)
		{
			return new ObservableStream<Collider2D>(GetTrigger(component).Exit);
		}

		private static ObservableTrigger2DTrigger GetTrigger(Component component)
		{
			var trigger = component.GetComponent<ObservableTrigger2DTrigger>();
			return trigger != null ? trigger : component.gameObject.AddComponent<ObservableTrigger2DTrigger>();
		}
	}
}
