/*
 * Marks an achievements data asset and, on validation, sets its ID to "achievements." plus its
 * lowercased asset name.
 */
using UnityEngine;

namespace CALLENEX.Data
{
    [CreateAssetMenu(fileName = "AchievementsData", menuName = "CALLENEX/Data/Achievements", order = 650)]
    public class AchievementsData : BaseDataSO
    {
        public override void OnValidate()
        {
            ID = "achievements." + name.ToLower();
        }
    }
}
