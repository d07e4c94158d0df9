/*
 * Contract for moving the camera to a two-dimensional position.
 */
namespace Amulet
{
    public interface ICameraManager
    {
        void SetPosition(Vector2f pos);
    }
}
