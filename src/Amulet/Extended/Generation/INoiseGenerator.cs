/*
 * Contract for sampling a two-dimensional noise value at a point.
 */
namespace Amulet.Extended.Generation
{
    public interface INoiseGenerator
    {
        float Get2D(float x, float y);
    }
}
