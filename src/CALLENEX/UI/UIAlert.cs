/*
 * A yes/no prompt: Show stores the callback and makes the object visible, and either button hides
 * the object before reporting true for accept or false for decline.
 */
using System;
using UnityEngine;

namespace CALLENEX.UI
{
    public class UIAlert : MonoBehaviour
    {
        private Action<bool> _isAccept;
        
        public void Show(Action<bool> isAccept)
        {
            _isAccept = isAccept;
            gameObject.SetActive(true);
        }

        public void OnAcceptClick()
        {
            gameObject.SetActive(false);
            _isAccept?.Invoke(true);
        }

        public void OnDeclineClick()
        {
            gameObject.SetActive(false);
            _isAccept?.Invoke(false);
        }
    }
}
