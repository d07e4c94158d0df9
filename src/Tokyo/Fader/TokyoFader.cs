using UnityEngine;
using UnityEngine.UI;

namespace Tokyo.Fader
{
    /// <summary>
    /// The full-screen overlay that fade commands colour and fade: an Image on the same object,
    /// placed over the whole UI in a scene that stays loaded.
    /// </summary>
    public class TokyoFader : MBSingleton<TokyoFader>
    {
        public void SetFade(Color color, float alpha)
        {
            color.a = alpha;
            GetComponent<Image>().color = color;
        }
    }
}
