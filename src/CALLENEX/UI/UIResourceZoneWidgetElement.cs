/*
 * Shows a construction's source resource zone: the zone's localized name as the title and its
 * influence diameter colour as the background. UINodeStorageWidget calls Init only when that zone
 * is set.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace CALLENEX.UI
{
    public class UIResourceZoneWidgetElement : MonoBehaviour
    {
        [SerializeField] private Localize _titleTerm = default;
        [SerializeField] private Image _backgroundImage = default;

        public void Init(BaseConstruction baseConstruction)
        {
            _titleTerm.Term = baseConstruction.Config.SourceResourceZone.LocTerm();
            var resourceZone = baseConstruction.Config.SourceResourceZone;
            if (resourceZone != null)
            {
                _backgroundImage.color = resourceZone.InfluenceDiameterColor;
            }

        }
    }
}
