using System;

namespace Amulet {
    public static class StringHelper {
        /// <summary>
        /// Hours are dropped: 3725 seconds formats as "02:05".
        /// </summary>
        public static string GetParsedTime(float seconds) {
            var dateTime = TimeSpan.FromSeconds(seconds);

            return dateTime.ToString(@"mm\:ss");
        }
    }
}
