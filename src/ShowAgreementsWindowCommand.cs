/*
 * Command that opens the agreements window, stores the player's answer in the data-sharing
 * setting, sets the analytics flag, then completes. When the flag already exists, it completes at
 * once without opening the window.
 */
using CALLENEX.UI;
using Tokyo.Command;

public class ShowAgreementsWindowCommand : BaseCommand
{
    #region PRIVATE_PROPERTIES

    private readonly UIManager _uiManager;

    #endregion

    #region PUBLIC_METHODS

    public ShowAgreementsWindowCommand(UIManager uiManager)
    {
        _uiManager = uiManager;
    }

    protected override void ExecInternal()
    {
        if (EnvConfig.HasPP(EnvConfig.ENABLE_ANALYTICS_PP))
        {
            NotifyComplete();
            return;
        }

        _uiManager.OpenWindow(WindowType.AgreementsWindow, null, new UIWindowEvents(OnAlertAccepted));
    }

    private void OnAlertAccepted(bool isAccepted)
    {
        // Accepting stores 0 and declining stores 1.
        DataManager.Settings.SharingData.Value = isAccepted ? 0 : 1;
        
        // The flag is set whatever the answer, so later executions of this command skip the
        // window.
        EnvConfig.SetPPBool(EnvConfig.ENABLE_ANALYTICS_PP, true);
        NotifyComplete();
    }

    #endregion
}
