/*
 * Language setting whose default can follow the system language.
 */
using UnityEngine;
using I2.Loc;
using System.Collections.Generic;

namespace CALLENEX.Data
{
    [CreateAssetMenu(fileName = "SettingsLanguage", menuName = "CALLENEX/Data/SettingsLanguage", order = 701)]
    public class SettingLanguage : Setting
    {
        protected override int GetDefaultValue()
        {
            // A negative default means auto-detect: the system language's enum name is looked up
            // among the I2 language names, and 0 is used when it is absent.
            if (_defaultValue >= 0)
                return _defaultValue;

            List<string> languages = I2.Loc.LocalizationManager.GetAllLanguages(true);

            string systemLanguage = Application.systemLanguage.ToString();

            if (languages.Contains(systemLanguage) == false)
                return 0;

            return languages.IndexOf(systemLanguage);
        }
    }
}
