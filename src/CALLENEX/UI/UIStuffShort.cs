/*
 * A small label for either a cost entry or a resource zone. Both Init overloads store a term and
 * an amount, then set the localized text and a background colour. The text gets an amount suffix
 * only when the amount is positive.
 */
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace CALLENEX.UI
{
    public class UIStuffShort : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _stuffText;
        [SerializeField] private Localize _stuffTextLocalized;
        [SerializeField] private Image _backgroundImage;
        
        public StuffType SType { get; private set; }
        
        private string _textTerm;
        private int _amount;
 
        public void Init(CostElement costElement)
        {
            // SType is set only by this overload; the resource-zone overload leaves it unchanged.
            SType = costElement.Stuff;
            _textTerm = SType.LocTerm();
            _amount = costElement.Amount;
            
            UpdateText(_textTerm);
            SetBackgroundColor(ColorHelper.DarkMainUIColor);
        }

        public void Init(ResourceZoneDataSO resourceZoneData)
        {
            _textTerm = resourceZoneData.LocTerm();
            _amount = 0;
            
            UpdateText(_textTerm);
            SetBackgroundColor(resourceZoneData.InfluenceDiameterColor);
        }

        private void UpdateText(string term)
        {
            // An amount of 3 gives the suffix " x3", while 0 or less gives no suffix; resource
            // zones always pass 0.
            _stuffTextLocalized.TermSuffix = _amount > 0 ? $" x{_amount}" : string.Empty;
            _stuffTextLocalized.Term = term;
        }
        
        private void SetBackgroundColor(Color color)
        {
            // The background image is optional; without one, the colour is skipped.
            if (_backgroundImage == null)
            {
                return;
            }
            
            _backgroundImage.color = color;
        }

        /// <summary>
        /// This tints only the text, separately from the background colour set by Init.
        /// </summary>
        public void SetColor(Color color)
        {
            _stuffText.color = color;
        }
    }    
}
