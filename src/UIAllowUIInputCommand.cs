/*
 * Command that passes its stored flag to the input manager's AllowUIInput and reports completion
 * in the same call.
 */
using CALLENEX.Input;
using Tokyo.Command;

/* This command allow\deny all UI input in the game.
 */
public class UIAllowUIInputCommand : BaseCommand
{
    #region PRIVATE_PROPERTIES

    private readonly bool _isAllow;
    
    #endregion
    
    #region PUBLIC_METHODS

    public UIAllowUIInputCommand(bool isAllow)
    {
        _isAllow = isAllow;
    }
    
    protected override void ExecInternal()
    {
        InputManager.AllowUIInput(_isAllow);
        
        NotifyComplete();
    }

    #endregion
}
