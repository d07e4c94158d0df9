namespace Tokyo
{
    /// <summary>
    /// A singleton that survives scene loads: its object is kept out of the scenes on Awake, so it
    /// must sit at the root of its hierarchy.
    /// </summary>
    public abstract class MBSingletonDD<T> : MBSingleton<T> where T : UnityEngine.MonoBehaviour
    {
        private void Awake()
        {
            DontDestroyOnLoad(gameObject);
        }
    }
}
