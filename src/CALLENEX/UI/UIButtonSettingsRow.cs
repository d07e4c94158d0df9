/*
 * A settings row whose button caption uses the setting's term with "_btn" appended, refreshed on
 * every enable along with the row label.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace CALLENEX.UI
{
    public class UIButtonSettingsRow : UIBaseSettingRow
    {
        [SerializeField] private Localize _btnText;
        protected override void OnEnable()
        {
            _btnText.Term = Setting.LocTerm() + "_btn";
            base.OnEnable();
        }
    }
}
