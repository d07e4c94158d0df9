/*
 * Per-window options read by UIBaseWindow; by default a window takes the global graph lock.
 */
namespace CALLENEX.UI
{
    public class UIBaseWindowParams
    {
        public bool IsDisabledClosing = false;
        public bool IsGameNeedPause = false;
        public bool isGlobalLock = true;
    }
}
