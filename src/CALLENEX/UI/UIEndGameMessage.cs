/*
 * Shows one end-game message: the player statistic picked by the config ID, as text wrapped in a
 * size-48 rich-text tag, is passed as the VALUE parameter of the config's localization term.
 */
using I2.Loc;
using CALLENEX;
using UnityEngine;

namespace CALLENEX.UI
{
    public class UIEndGameMessage : MonoBehaviour
    {
        [SerializeField] private Localize _localize = default;
        [SerializeField] private LocalizationParamsManager _localizationParamsManager = default;

        public void SetText(EndGameMessageStepData config)
        {
            string value = $"<size=48>{ServiceLocator.Current.Get<PlayerStatisticManager>().GetAsText(config.ID)}</size>";
            _localizationParamsManager.SetParameterValue("VALUE", value, true);
            _localize.Term = config.LocTerm();
        }
    }
}
