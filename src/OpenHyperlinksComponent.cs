/*
 * On a pointer click, finds the TextMeshPro link under the mouse and opens that link's ID as a
 * URL.
 */
using CALLENEX.Input;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class OpenHyperlinksComponent : MonoBehaviour, IPointerClickHandler
{
    #region PROTECTED_PROPERTIES
    
    [SerializeField] private TextMeshProUGUI _tmp;
    
    #endregion

    #region PRIVATE_METHODS

    public void OnPointerClick(PointerEventData eventData)
    {
        var linkInd = TMP_TextUtilities.FindIntersectingLink(_tmp, InputManager.MouseScreenPosition,null);
        // A result of -1 means no link lay under the pointer, and the click is ignored.
        if (linkInd == -1)
        {
            return;
        }

        TMP_LinkInfo linkInfo = _tmp.textInfo.linkInfo[linkInd];
        Application.OpenURL(linkInfo.GetLinkID());
    }

    #endregion
}
