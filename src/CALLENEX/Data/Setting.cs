/*
 * Integer setting kept in PlayerPrefs under a key derived from the asset name. A read returns the
 * stored value, or the overridable default if there is none. A write saves at once and raises
 * OnValueUpdate.
 */
using UnityEngine;

namespace CALLENEX.Data
{
    [CreateAssetMenu(fileName = "Settings", menuName = "CALLENEX/Data/Settings", order = 700)]
    public class Setting : BaseDataSO
    {
        public System.Action<Setting, int> OnValueUpdate;

        [field: SerializeField] public UITerm Category { get; private set; }

        [Space]
        [SerializeField] string PPKey;
        [SerializeField] protected int _defaultValue;

        public int Value 
        { 
            get 
            {
                if (PlayerPrefs.HasKey(PPKey)) 
                    return PlayerPrefs.GetInt(PPKey);

                return GetDefaultValue();
            }
            set
            { 
                PlayerPrefs.SetInt(PPKey, value); 
                PlayerPrefs.Save();
                OnValueUpdate?.Invoke(this, value);
            }
        }

        /// <summary>
        /// A value of 0 counts as enabled.
        /// </summary>
        public bool IsEnabled => Value == 0;

        protected virtual int GetDefaultValue() => _defaultValue;

        public virtual System.Collections.Generic.List<string> GetValues() => null;

        public void ResetToDefaultValue()
        {
            // After this, reads return the default again; OnValueUpdate is not raised.
            PlayerPrefs.DeleteKey(PPKey);
            PlayerPrefs.Save();
        }

        public override void OnValidate()
        {
            // Example: an asset named "Music.Volume" gets ID "term.music.volume" and key
            // "CALLENEX_MUSIC_VOLUME".
            ID = $"term.{name.ToLower()}";
            PPKey = "CALLENEX_" + name.ToUpper().Replace('.', '_');
        }

        public override string LocTerm() => $"Terms/{ID}";
    }
}
