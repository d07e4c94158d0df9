/*
 * Circle collider whose size is fixed at construction, with the radius precomputed as half the
 * diameter. Its position is read from the referenced transform on every call, so moving that
 * transform moves the collider.
 */
namespace Amulet.Physics2D {
    public class Circle2D : Collider2D {
        private readonly float _diameter;
        private readonly float _radius;

        public Circle2D(ColliderParams colliderParams, float diameter) : base(colliderParams) {
            _diameter = diameter;
            _radius = _diameter / 2;
        }

        public override DebugDrawPrimitive GetDebugDrawPrimitive() {
            // Centre and radius are both scaled by GameConst.PPU, so the debug circle keeps the
            // collider's proportions.
            return new DebugDrawPrimitive {
                DrawType = DebugDrawType.Circle,
                pos1 = _colliderParams.RefTransform.Position * GameConst.PPU,
                val1 = _radius * GameConst.PPU
            };
        }

        public Vector2f GetPosition() {
            return _colliderParams.RefTransform.Position;
        }

        public float GetDiameter() {
            return _diameter;
        }

        public float GetRadius() {
            return _radius;
        }
    }
}
