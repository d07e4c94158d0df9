using System.Collections.Generic;
using UnityEngine;

namespace Tokyo
{
    /// <summary>
    /// A hidden object, made on first use and kept across scene loads, that ticks the live lerps
    /// once a frame and runs the commands' coroutines.
    /// </summary>
    internal sealed class TokyoRunner : MonoBehaviour
    {
        private static TokyoRunner _instance;

        private readonly List<TokyoLerp> _lerps = new List<TokyoLerp>();

        public static TokyoRunner Instance
        {
            get
            {
                if (_instance == null)
                {
                    var go = new GameObject("[Tokyo]");
                    DontDestroyOnLoad(go);
                    _instance = go.AddComponent<TokyoRunner>();
                }

                return _instance;
            }
        }

        public void Add(TokyoLerp lerp) => _lerps.Add(lerp);

        private void Update()
        {
            // Lerps made during this pass start ticking next frame.
            int count = _lerps.Count;
            for (int i = 0; i < count; i++)
            {
                _lerps[i].Tick();
            }

            _lerps.RemoveAll(lerp => lerp.IsEnded);
        }
    }
}
