/*
 * Window parameters that carry the construction the inspector window is opened for.
 */
using CALLENEX.UI;

public class UIInspectorWindowParams : UIBaseWindowParams
{
    public readonly BaseConstruction BaseConstruction;

    public UIInspectorWindowParams(BaseConstruction baseConstruction)
    {
        BaseConstruction = baseConstruction;
    }
}
