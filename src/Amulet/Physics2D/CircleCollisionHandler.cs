/*
 * Runs one physics step over the registered colliders. First it tests every pair of active circles
 * on layers allowed by the collision matrix and records the overlap result on both circles. It
 * then pushes apart non-trigger overlapping pairs, and only after all pairs are done does it fire
 * collision events. The constructor registers the handler with CollisionManager, and Destroy
 * removes it.
 */
using System.Collections.Generic;

namespace Amulet.Physics2D {
    public sealed class CircleCollisionHandler {
        private readonly ICollisionMatrix _collisionMatrix;

        public CircleCollisionHandler(ICollisionMatrix collisionMatrix) {
            _collisionMatrix = collisionMatrix;
            CollisionManager.AddHandler(this);
        }

        public void PhysicsUpdate(ref List<Collider2D> colliders) {
            CheckCollisions(ref colliders);
            PropagateEvents(ref colliders);
        }

        private void CheckCollisions(ref List<Collider2D> colliders) {
            for (var a = 0; a < colliders.Count; a++) {
                if (!colliders[a].GameObject.IsActive()) continue;

                // Starting at a + 1 visits each unordered pair once; for example, 4 colliders give
                // 6 checks.
                for (var b = a + 1; b < colliders.Count; b++) {
                    if (!colliders[b].GameObject.IsActive()) continue;

                    if (colliders[a] is not Circle2D c1 || colliders[b] is not Circle2D c2) continue;
                    if (!LayerMaskCheck(c1.GetLayer(), c2.GetLayer())) continue;

                    var overlap = OverlapHelper.Overlap(c1, c2);
                    // Both circles are told the result even when there is no overlap, since that
                    // is how an exit is detected.
                    c1.HandleOverlap(c2, overlap);
                    c2.HandleOverlap(c1, overlap);

                    // Triggers still receive events but are never pushed apart.
                    if (!overlap || c1.IsTrigger() || c2.IsTrigger()) continue;
                    AddRepulsion(c1, c2);
                }
            }
        }

        private void AddRepulsion(Circle2D a, Circle2D b) {
            var isAStatic = a.IsStatic();
            var isBStatic = b.IsStatic();

            // Two static circles are left where they are.
            if (isAStatic && isBStatic) {
                return;
            }

            if (!isAStatic && !isBStatic) {
                AddNoStaticRepulsion(a, b);
            }
            else {
                AddOneStaticRepulsion(a, b, isAStatic);
            }
        }

        private void AddNoStaticRepulsion(Circle2D a, Circle2D b) {
            var aPosition = a.GameObject.Transform.Position;
            var bPosition = b.GameObject.Transform.Position;

            var aRadius = a.GetRadius();
            var bRadius = b.GetRadius();

            var radiusCombined = aRadius + bRadius;

            var distance = Vector2f.Distance(aPosition, bPosition);

            var overlapMagnitude = radiusCombined - distance;

            var repulsionNormal = (aPosition - bPosition).Normalized();

            // Each circle moves by the overlap times the other circle's share of the combined
            // radius. For radii 1 and 3 at distance 3, the overlap is 1, so a moves 0.75 away from
            // b and b moves 0.25 away from a. They end up just touching, and the larger circle
            // moves less.
            a.GameObject.Transform.Position +=
                repulsionNormal * overlapMagnitude * (1 - aRadius / radiusCombined);
            b.GameObject.Transform.Position -=
                repulsionNormal * overlapMagnitude * (1 - bRadius / radiusCombined);
        }

        private void AddOneStaticRepulsion(Circle2D a, Circle2D b, bool isAStatic) {
            var staticCircle = isAStatic ? a : b;
            var movedCircle = isAStatic ? b : a;

            var staticPos = staticCircle.GameObject.Transform.Position;
            var movedPos = movedCircle.GameObject.Transform.Position;

            var staticToMovedOffset = movedPos - staticPos;
            var staticToMovedOffsetNormalized = staticToMovedOffset.Normalized();

            var radiusCombined = a.GetRadius() + b.GetRadius();

            // The moving circle is placed exactly the combined radius away from the static centre,
            // along the line between the centres. For example, radii 2 and 1 with an offset of
            // (1,0) place it at staticPos + (3,0).
            movedCircle.GameObject.Transform.Position =
                staticPos + staticToMovedOffsetNormalized * radiusCombined;
        }

        private bool LayerMaskCheck(int layerA, int layerB) {
            // Each layer becomes one bit, and the pair passes if some mask contains both bits,
            // meaning OR-ing adds nothing. Layers 0 and 3 give 9: mask 11 passes, mask 3 fails.
            var combined = (1 << layerA) | (1 << layerB);
            foreach (var mask in _collisionMatrix.GetMasks()) {
                if ((combined | mask) == mask) return true;
            }

            return false;
        }

        private void PropagateEvents(ref List<Collider2D> colliders) {
            // Events fire only after every pair is checked, so handlers see this step's complete
            // overlap state.
            foreach (var c in colliders) {
                (c as Circle2D)?.PropagateEvents();
            }
        }

        public void Destroy() {
            CollisionManager.RemoveHandler(this);
        }
    }
}
