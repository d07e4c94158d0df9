/*
 * UI term asset that also carries a production status message type set in the inspector.
 */
using UnityEngine;

namespace CALLENEX.Data
{
    [CreateAssetMenu(fileName = "ProductionStatusConfig", menuName = "CALLENEX/Data/ProductionStatusConfig", order = 100)]
    public class UIConstructionProductionStatusConfig : UITerm
    {
        [field: SerializeField] public ProductionStatusMessageType ProductionStatusMessage { get; private set; }
    }
}
