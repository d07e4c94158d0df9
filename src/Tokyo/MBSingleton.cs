using UnityEngine;

namespace Tokyo
{
    /// <summary>
    /// A behaviour with one live instance, reached through the static Instance().
    /// </summary>
    public abstract class MBSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T _instance;

        /// <summary>
        /// The live instance. It is looked up again once the last one is destroyed, so a scene that
        /// is unloaded and loaded again hands out its new one; null while there is none.
        /// </summary>
        public static T Instance()
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<T>();
            }

            return _instance;
        }
    }
}
