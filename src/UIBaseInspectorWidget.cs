/*
 * Base class for the inspector's widgets. Init shows the widget's GameObject and OnInspectorClose
 * hides it, and subclasses override both around these base calls.
 */
using UnityEngine;

public class UIBaseInspectorWidget : MonoBehaviour
{
    [field:SerializeField] public UIInspectorWidgetType WidgetType { get; private set; }

    public virtual void Init(BaseConstruction baseConstruction)
    {
        ShowWidget();
    }

    protected void ShowWidget()
    {
        gameObject.SetActive(true);
    }

    public void HideWidget()
    {
        gameObject.SetActive(false);
    }

    public virtual void OnInspectorClose()
    {
        HideWidget();
    }
}
