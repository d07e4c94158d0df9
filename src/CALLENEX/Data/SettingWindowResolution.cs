/*
 * Window resolution setting whose values index Screen.resolutions.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CALLENEX.Data
{
    [CreateAssetMenu(fileName = "SettingsWindowResolution", menuName = "CALLENEX/Data/SettingsWindowResolution", order = 702)]
    public class SettingWindowResolution : Setting
    {
        protected override int GetDefaultValue()
        {
            if (_defaultValue >= 0)
                return _defaultValue;

            Resolution nowResolution = System.Array.Find(Screen.resolutions, i => i.width == Screen.width && i.height == Screen.height);

            // Array.Find returns a zeroed Resolution when nothing matches, which falls back to the
            // middle entry; for example, 10 resolutions give index 5.
            if (nowResolution.width == 0)
                return Screen.resolutions.Length / 2;

            return System.Array.IndexOf(Screen.resolutions, nowResolution);
        }

        public override List<string> GetValues()
        { 
            List<string> values = new List<string>();

            foreach (Resolution resolution in Screen.resolutions)
            {
                // Each label looks like "1920 x 1080 @ 60Hz", with the refresh rate truncated.
                values.Add($"{resolution.width} x {resolution.height} @ {(int)resolution.refreshRateRatio.value}Hz");
            }

            return values;
        }
    }
}
