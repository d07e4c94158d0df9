/*
 * Text key asset whose ID is rebuilt from its lower-cased asset name and mapped to a "Terms/"
 * localization term.
 */
using UnityEngine.Serialization;
using UnityEngine;

namespace CALLENEX.Data
{
    [CreateAssetMenu(fileName = "UITerm", menuName = "CALLENEX/Data/UITerm", order = 600)]
    public class UITerm : BaseDataSO
    {
        public override void OnValidate() => ID = $"term.{name.ToLower()}";

        public override string LocTerm() => $"Terms/{ID}";
    }
}
