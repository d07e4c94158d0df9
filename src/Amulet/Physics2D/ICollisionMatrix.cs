/*
 * Contract supplying the collision masks as an integer array.
 */
namespace Amulet.Physics2D
{
    public interface ICollisionMatrix
    {
        int[] GetMasks();
    }
}
