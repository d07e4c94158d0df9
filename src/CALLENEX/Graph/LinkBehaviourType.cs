/*
 * Names a link's behaviour: None, Common, Train or Water.
 */
namespace CALLENEX.Graph
{
    public enum LinkBehaviourType
    {
        None,
        Common,
        Train,
        Water
    }
}
