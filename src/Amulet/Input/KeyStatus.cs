/*
 * Key states from none through press, hold and release.
 */
namespace Amulet.Input
{
    public enum KeyStatus
    {
        None = 0,
        PressedOut = 1,
        Pressed = 2,
        Hold = 3,
        Released = 4
    }
}
