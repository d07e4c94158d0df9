/*
 * Kinds of input device, with None as zero.
 */
namespace Amulet.Input
{
    public enum InputDevice
    {
        None = 0,
        Keyboard = 1,
        Mouse = 2,
        GamePad = 3
    }
}
