/*
 * Shows a construction's production-status warning as an icon and a localised text for any
 * construction that is not a storage. Init subscribes to changes of the status value and, for each
 * new status, shows or hides the view and looks up that status's config. The subscription is held
 * in a composite that OnInspectorClose clears.
 */
using I2.Loc;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace CALLENEX.UI
{
    public class UIWarningInspectorWidget : UIBaseInspectorWidget
    {
        [SerializeField] private Image _icon = default;
        [SerializeField] private TextMeshProUGUI _textField = default;
        [SerializeField] private Localize _localize = default;

        private readonly CompositeDisposable _productionStatusMessageChangeObsrv = new CompositeDisposable();

        public override void Init(BaseConstruction baseConstruction)
        {
            if (DataManager.Constructions.Storages.Contains(baseConstruction.Config))
            {
                return;
            }
            // UniRx's ObserveEveryValueChanged checks the value each frame and emits whenever it
            // differs, starting with the current value.
            baseConstruction.ProductionStatusMessage.ObserveEveryValueChanged(x => x.Value).Subscribe(SetStatus).AddTo(_productionStatusMessageChangeObsrv);
            base.Init(baseConstruction);
        }

        private void SetStatus(ProductionStatusMessageType messageType)
        {
            // The Normal status hides the icon and text, but its config is still looked up and
            // applied.
            _icon.enabled = messageType != ProductionStatusMessageType.Normal;
            _textField.enabled = messageType != ProductionStatusMessageType.Normal;
            Data.UIConstructionProductionStatusConfig config = DataManager.GetStatusMessageConfig(messageType);
            // When no config exists, visibility is already set but the previous sprite and term
            // stay in place.
            if (config == null)
            {
                return;
            }

            _icon.sprite = config.Icon;
            _localize.Term = config.LocTerm();
        }

        public override void OnInspectorClose()
        {
            _productionStatusMessageChangeObsrv?.Clear();
            base.OnInspectorClose();
        }
    }
}
