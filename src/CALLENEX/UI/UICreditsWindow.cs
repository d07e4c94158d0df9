/*
 * The credits window opens through the shared window base and raises OnWindowOpened as soon as
 * that open returns.
 */
namespace CALLENEX.UI
{
    public class UICreditsWindow : UIBaseWindow
    {
        public override void Open(UIManager uiManager, UIBaseWindowParams windowParams, UIWindowEvents windowEvents)
        {
            base.Open(uiManager, windowParams, windowEvents);
            
            OnWindowOpened?.Invoke();
        }
    }
}
