/*
 * Contract for reusable objects reset with an optional source, or destroyed.
 */
namespace Amulet
{
    public interface IRecyclable
    {
        void Reset(object source = null);
        void Destroy();
    }
}
