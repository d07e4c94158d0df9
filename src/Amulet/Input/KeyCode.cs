namespace Amulet.Input {
    /// <summary>
    /// Keys the input map can bind; the caller's IInputPoller maps them to its own keys.
    /// </summary>
    public enum KeyCode {
        NONE = 0,
        F10 = 1
    }
}
