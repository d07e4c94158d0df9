/*
 * Stores a target component and a method name. In play mode it sends that message, with the sender
 * as argument, to the target's GameObject.
 */
using UnityEngine;

namespace I2.Loc
{ 
    [System.Serializable]
    public class EventCallback
    {
        public MonoBehaviour	Target;
        public string			MethodName = string.Empty;

        public void Execute( UnityEngine.Object Sender = null )
        {
            // DontRequireReceiver means a missing method causes no error.
            if (HasCallback() && Application.isPlaying)
                Target.gameObject.SendMessage (MethodName, Sender, SendMessageOptions.DontRequireReceiver);
        }

        public bool HasCallback()
        {
            return Target != null && !string.IsNullOrEmpty(MethodName);
        }
    }
}
