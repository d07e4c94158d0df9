/*
 * Window parameters that carry the localization term for the save selection window's title.
 */
namespace CALLENEX.UI
{
    public class UISelectSaveWindowParams : UIBaseWindowParams
    {
        public readonly string WindowTitleTerm;

        public UISelectSaveWindowParams(string term)
        {
            WindowTitleTerm = term;
        }
    }
}
