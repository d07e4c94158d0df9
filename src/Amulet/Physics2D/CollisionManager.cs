/*
 * Static registry of 2D colliders and circle collision handlers. PhysicsUpdate passes the shared
 * collider list to each handler in registration order. Then, if debug display is on, it draws
 * every collider whose game object is active.
 */
#region

using System.Collections.Generic;

#endregion


namespace Amulet.Physics2D {
    public static class CollisionManager {
        private static readonly List<CircleCollisionHandler> _handlers = new List<CircleCollisionHandler>();
        private static List<Collider2D> _colliders = new List<Collider2D>();

        /// <summary>
        /// Duplicates are allowed, so adding a collider twice lists it twice, and Remove drops only
        /// the first copy.
        /// </summary>
        public static void Add(Collider2D collider) {
            _colliders.Add(collider);
        }

        public static void Remove(Collider2D collider) {
            _colliders.Remove(collider);
        }

        public static void AddHandler(CircleCollisionHandler handler) {
            _handlers.Add(handler);
        }

        public static void RemoveHandler(CircleCollisionHandler handler) {
            _handlers.Remove(handler);
        }

        private static bool _debugIsShowColliders;

        public static void DebugShowColliders(bool isShow) {
            _debugIsShowColliders = isShow;
        }

        public static void PhysicsUpdate() {
            // The list is passed by ref, so a handler that replaces it changes the list that later
            // handlers and GetColliders see.
            foreach (CircleCollisionHandler handler in _handlers) //collision processing
                handler.PhysicsUpdate(ref _colliders);
            
            if (_debugIsShowColliders) {
                foreach (Collider2D col in _colliders) {
                    if (col.GameObject.IsActive()) Debug.DrawPrimitive(col.GetDebugDrawPrimitive());
                }
            }
        }

        /// <summary>
        /// Returns the live list, not a copy, so a caller's changes affect every handler.
        /// </summary>
        public static List<Collider2D> GetColliders() {
            return _colliders;
        }
    }
}
