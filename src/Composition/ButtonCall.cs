using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace CALLENEX.Composition
{
    /// <summary>
    /// A button's click call as the engine's scene data keeps it: a target and a method name, bound
    /// when the button wakes. A clone of a template binds to its own copy of the target.
    /// </summary>
    public class ButtonCall : MonoBehaviour
    {
        [SerializeField] private Component _target;
        [SerializeField] private string _method;

        private void Awake()
        {
            GetComponent<Button>().onClick.AddListener((UnityAction)Delegate.CreateDelegate(typeof(UnityAction), _target, _method));
        }
    }
}
