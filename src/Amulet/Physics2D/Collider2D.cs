/*
 * Base collider component that registers with CollisionManager when constructed and unregisters on
 * Destroy. HandleOverlap sorts each overlap report into enter, stay or exit lists for the current
 * tick. PropagateEvents then invokes the matching actions and clears those lists, so all
 * HandleOverlap calls for a tick must come before PropagateEvents.
 */
using System;
using System.Collections.Generic;

namespace Amulet.Physics2D {
    public class Collider2D : Component {
        public Action<Collider2D> OnCollisionEnter;
        public Action<Collider2D> OnCollisionStay;
        public Action<Collider2D> OnCollisionExit;

        protected readonly ColliderParams _colliderParams;

        /// <summary>
        /// Persists across ticks and holds the colliders overlapping this one as of the last
        /// report.
        /// </summary>
        private readonly List<Collider2D> _currentOverlappedList = new();

        /// <summary>
        /// Per-tick buffers; PropagateEvents empties them.
        /// </summary>
        private readonly List<Collider2D> _onAddedOverlappedTickList = new();
        private readonly List<Collider2D> _onStayedOverlappedTickList = new();
        private readonly List<Collider2D> _onRemovedOverlappedTickList = new();

        protected Collider2D(ColliderParams colliderParams) {
            _colliderParams = colliderParams;

            // The layer becomes a bit shift in the layer mask check, so it must fit within 0 to
            // 31. The correction is written into the shared params object.
            if (_colliderParams.LayerID > 31 || _colliderParams.LayerID < 0) {
                Console.WriteLine($"[Amulet] incorrect layer id ({_colliderParams.LayerID}). Layer reset to 0");
                _colliderParams.LayerID = 0;
            }

            CollisionManager.Add(this);
        }

        public virtual DebugDrawPrimitive GetDebugDrawPrimitive() {
            return null;
        }

        public override void Destroy() {
            CollisionManager.Remove(this);
            base.Destroy();
        }

        public int GetLayer() {
            return _colliderParams.LayerID;
        }

        public void SetLayer(int layer) {
            _colliderParams.LayerID = layer;
        }

        public bool IsStatic() {
            return _colliderParams.IsStatic;
        }

        public bool IsTrigger() {
            return _colliderParams.IsTrigger;
        }

        /// <summary>
        /// Not listed and overlapping means enter; listed and overlapping means stay; listed and
        /// not overlapping means exit. Any other case does nothing.
        /// </summary>
        public void HandleOverlap(Collider2D otherCollider, bool isOverlap) {
            var isAlreadyOverlapped = _currentOverlappedList.Contains(otherCollider);

            if (!isAlreadyOverlapped && isOverlap) {
                _currentOverlappedList.Add(otherCollider);
                _onAddedOverlappedTickList.Add(otherCollider);
            }

            if (isAlreadyOverlapped && isOverlap) {
                _onStayedOverlappedTickList.Add(otherCollider);
            }

            if (!isAlreadyOverlapped || isOverlap) return;
            _currentOverlappedList.Remove(otherCollider);
            _onRemovedOverlappedTickList.Add(otherCollider);
        }

        public void PropagateEvents() {
            // Events always fire in the order enter, stay, exit.
            foreach (var col in _onAddedOverlappedTickList) {
                OnCollisionEnter?.Invoke(col);
            }

            foreach (var col in _onStayedOverlappedTickList) {
                OnCollisionStay?.Invoke(col);
            }

            foreach (var col in _onRemovedOverlappedTickList) {
                OnCollisionExit?.Invoke(col);
            }

            _onAddedOverlappedTickList.Clear();
            _onStayedOverlappedTickList.Clear();
            _onRemovedOverlappedTickList.Clear();
        }
    }

    /// <summary>
    /// A collider keeps a reference to this object, so SetLayer and any outside edits change it
    /// live for every collider sharing it.
    /// </summary>
    public class ColliderParams {
        public readonly Transform RefTransform;

        public bool IsStatic;
        public bool IsTrigger;
        public int LayerID;

        public ColliderParams(Transform refTransform) {
            RefTransform = refTransform;
        }
    }
}
