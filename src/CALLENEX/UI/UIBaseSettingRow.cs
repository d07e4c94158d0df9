/*
 * Base for one settings row: each time the row is enabled, its label takes its localization term
 * from the Setting assigned in the inspector.
 */
using I2.Loc;
using CALLENEX.Data;
using UnityEngine;

namespace CALLENEX.UI
{
    public class UIBaseSettingRow : MonoBehaviour
    {
        [field: SerializeField] public Setting Setting { get; private set; }
        [field: SerializeField] public Localize TextLocalize { get; protected set; }

        protected virtual void OnEnable()
        {
            TextLocalize.Term = Setting.LocTerm();
        }
    }    
}
