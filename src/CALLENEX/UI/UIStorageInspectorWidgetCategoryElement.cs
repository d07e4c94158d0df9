/*
 * Points a category label at the localisation term built from the lower-cased enum name, with a
 * colon suffix; a value named Food gives Terms/term.category.food.
 */
using I2.Loc;
using UnityEngine;

namespace CALLENEX.UI
{
    public class UIStorageInspectorWidgetCategoryElement : MonoBehaviour
    {
        [SerializeField] private Localize _locCategory = default;
        [SerializeField] public Transform StuffsContainer = default;
        public void SetName(CategoryType category)
        {
            _locCategory.TermSuffix = ":";
            _locCategory.Term = $"Terms/term.category.{category.ToString().ToLower()}";
        }
    }
}
