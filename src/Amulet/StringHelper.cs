/*
 * Formats seconds as minutes and seconds, so 75 gives "01:15"; hours are dropped, so 3675 also
 * gives "01:15".
 */
using System;

namespace Amulet {
    public static class StringHelper {
        public static string GetParsedTime(float seconds) {
            return TimeSpan.FromSeconds(seconds).ToString(@"mm\:ss");
        }
    }
}
