// Stand-in for the UniRx library: ReactiveDictionary and its replace stream.
using System.Collections;
using System.Collections.Generic;
using System.Reactive.Subjects;

namespace UniRx
{
	public readonly struct DictionaryReplaceEvent<TKey, TValue>
	{
		public TKey Key { get; }
		public TValue OldValue { get; }
		public TValue NewValue { get; }

		public DictionaryReplaceEvent(TKey key, TValue oldValue, TValue newValue)
		{
			Key = key;
			OldValue = oldValue;
			NewValue = newValue;
		}
	}

	public class ReactiveDictionary<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>
	{
		private readonly Dictionary<TKey, TValue> _inner = new Dictionary<TKey, TValue>();
		private readonly Subject<DictionaryReplaceEvent<TKey, TValue>> _replace = new Subject<DictionaryReplaceEvent<TKey, TValue>>();

		/// <summary>
		/// Writing an existing key raises a replace event, even when the value is unchanged.
		/// </summary>
		public TValue this[TKey key]
		{
			get => _inner[key];
			set
			{
				if (_inner.TryGetValue(key, out var oldValue))
				{
					_inner[key] = value;
					_replace.OnNext(new DictionaryReplaceEvent<TKey, TValue>(key, oldValue, value));
					return;
				}

				// A new key raises nothing here; UniRx raises add and count-changed events.
				_inner[key] = value;
			}
		}

		public int Count => _inner.Count;
		public Dictionary<TKey, TValue>.KeyCollection Keys => _inner.Keys;

		/// <summary>
		/// Add and Clear raise nothing here, unlike UniRx's add and reset events.
		/// </summary>
		public void Add(TKey key, TValue value) => _inner.Add(key, value);
		public void Clear() => _inner.Clear();
		public bool ContainsKey(TKey key) => _inner.ContainsKey(key);
		public bool TryGetValue(TKey key, out TValue value) => _inner.TryGetValue(key, out value);

		public ObservableStream<DictionaryReplaceEvent<TKey, TValue>> ObserveReplace() => new ObservableStream<DictionaryReplaceEvent<TKey, TValue>>(_replace);

		public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() => _inner.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}
}
