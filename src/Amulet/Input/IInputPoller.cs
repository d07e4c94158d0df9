/*
 * Contract returning a boolean status for a given key code.
 */
namespace Amulet.Input
{
    public interface IInputPoller
    {
        bool GetKeyStatus(KeyCode keyCode);
    }
}
