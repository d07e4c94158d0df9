/*
 * Adds a description term: the main term with "_desc" appended.
 */
using UnityEngine;

namespace CALLENEX.Data
{
    [CreateAssetMenu(fileName = "UITermDesc", menuName = "CALLENEX/Data/UITermDesc", order = 601)]
    public class UITermDesc : UITerm
    {
        public string DescLocTerm() => $"Terms/{ID}_desc";
    }
}
