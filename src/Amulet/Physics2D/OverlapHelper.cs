/*
 * Circles overlap when the squared distance between centres is below the squared sum of radii.
 * Radii 1 and 2 with centres 3 apart give 9 > 9, which is false, so touching circles do not count.
 */
namespace Amulet.Physics2D {
    public static class OverlapHelper {
        public static bool Overlap(Circle2D a, Circle2D b) {
            float sumRadius = a.GetRadius() + b.GetRadius();

            return sumRadius * sumRadius >
                   Vector2f.DistanceSquared(
                       a.GetPosition(),
                       b.GetPosition()
                   );
        }
    }
}
