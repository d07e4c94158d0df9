/*
 * Recycles IRecyclable objects through a FIFO queue. Get hands out the oldest queued item or
 * builds a new one with the factory, Return resets an item and queues it, and Destroy drains the
 * queue, calling Destroy on each item. With fillOnCreate the constructor prefills _size items.
 */
namespace Amulet.Collections {
    #region

    using System;
    using System.Collections.Generic;

    #endregion
    public class ObjectPool<T> where T : IRecyclable {
        private readonly Queue<T>        _pool;
        private readonly int             _size;
        private readonly bool            _isFixedSize;
        private readonly Func<T>  _createFunc;

        public ObjectPool(int size, Func<T> createFunc = null, bool isFixedSize = false, bool fillOnCreate = false) {
            _size          = size;
            _pool          = new Queue<T>(_size);
            _createFunc    = createFunc;
            _isFixedSize   = isFixedSize;

            if (fillOnCreate) {
                FillPool();
            }
        }

        private void FillPool() {
            // Without a factory the prefill is skipped, so the pool starts empty.
            if (_createFunc == null) return;
            for (var i = 0; i < _size; i++) {
                _pool.Enqueue(_createFunc.Invoke());
            }
        }

        /// <summary>
        /// When the queue is empty, a fresh item is built with the factory instead of being taken
        /// from the pool.
        /// </summary>
        public T Get() => _pool.Count > 0 ? _pool.Dequeue() : _createFunc.Invoke();

        public void Return(T item) {
            // In fixed-size mode, a full queue drops the returned item without resetting it.
            // Otherwise the queue can grow past _size.
            if (_isFixedSize && _pool.Count >= _size) return;
            item.Reset();
            _pool.Enqueue(item);
        }

        /// <summary>
        /// Only items sitting in the queue are destroyed; items that have been handed out are not
        /// tracked.
        /// </summary>
        public void Destroy() {
            while (_pool.Count > 0) {
                _pool.Dequeue().Destroy();
            }
        }
    }
}
