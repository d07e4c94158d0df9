/*
 * Base for panels: Show and Hide toggle the GameObject's active state, while Init, Dispose and
 * Minimize are empty hooks that subclasses override.
 */
using UnityEngine;

namespace CALLENEX.UI
{
    public class UIBasePanel : MonoBehaviour
    {
        public virtual void Show()
        {
            gameObject.SetActive(true);
        }
        
        public virtual void Hide()
        {
            gameObject.SetActive(false);
        }
        
        public virtual void Init() { }
        public virtual void Dispose() { }
        public virtual void Minimize() { }
    }
}
