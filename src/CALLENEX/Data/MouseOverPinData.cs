/*
 * Shared asset holding the pin under the pointer; the pin is not serialized into the asset.
 */
using UnityEngine;


namespace CALLENEX.Data
{
    [CreateAssetMenu(fileName = "MouseOverPinData", menuName = "CALLENEX/Data/MouseOverPinData", order = 10)]
    public class MouseOverPinData : ScriptableObject
    {
        [System.NonSerialized] public BasePin Pin;

        public void SetHoveredPin(BasePin pin)
        {
            Pin = pin;
        }
    }
}
