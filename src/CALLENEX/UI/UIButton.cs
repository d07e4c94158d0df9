/*
 * A Button subclass that sets its optional label text or localization term and colors itself as a
 * selected or unselected toggle. When the Text or Localize field is null, the setter that needs it
 * does nothing.
 */
using I2.Loc;
using TMPro;
using UnityEngine.UI;

namespace CALLENEX.UI
{
    public class UIButton : Button
    {
        public TextMeshProUGUI Text;
        public Localize Localize;

        public void SetText(string text)
        {
            if (Text != null)
            {
                Text.text = text;
            }
        }

        public void SetTerm(string term)
        {
            if (Localize == null) return;
            Localize.Term = term;
        }

        public void SetToggleStatus(bool isSelect)
        {
            // Selected inverts the palette: a light background with dark text. Unselected gives a
            // dark background with light text.
            targetGraphic.color = isSelect ? ColorHelper.LightUIColor : ColorHelper.DarkSecondUIColor;

            if (Text != null)
            {
                Text.color = isSelect ? ColorHelper.DarkMainUIColor : ColorHelper.LightUIColor;
            }
        }
    }
}
