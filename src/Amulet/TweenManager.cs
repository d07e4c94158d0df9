/*
 * Runs tweens on a static list. Update first moves queued tweens into the active list, then
 * iterates each one once and finally drops those that have ended.
 */
using System.Collections.Generic;

namespace Amulet {
    public static class TweenManager {
        private static readonly List<Tween> _tweens = new();
        private static readonly List<Tween> _queueToAdd = new();

        public static void AddTween(Tween tween) {
            // Queuing lets Iterate callbacks add tweens without changing the list being
            // enumerated, which would throw; such tweens start on the next Update.
            _queueToAdd.Add(tween);
        }

        public static void Update() {
            foreach (var tween in _queueToAdd) {
                _tweens.Add(tween);
            }

            _queueToAdd.Clear();
            
            foreach (var tween in _tweens) {
                tween.Iterate();
            }

            _tweens.RemoveAll(i => i.IsEnded);
        }
    }
}
