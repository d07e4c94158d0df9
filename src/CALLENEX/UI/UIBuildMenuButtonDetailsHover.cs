/*
 * Shows the build menu's details for one construction while the pointer is over this element and
 * hides them on exit; Init must run first, and UIBuildMenuButton calls it again whenever its
 * selection changes.
 */
using CALLENEX.Research;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CALLENEX.UI
{
    public class UIBuildMenuButtonDetailsHover : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        private UIBuildMenu _uiBuildMenu;
        private ConstructionData _construction;

        public void Init(UIBuildMenu uiBuildMenu, ConstructionData construction)
        {
            _uiBuildMenu = uiBuildMenu;
            _construction = construction;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            _uiBuildMenu.ShowDetails(_construction);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            _uiBuildMenu.HideDetails();
        }
    }
}
