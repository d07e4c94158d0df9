/*
 * Saved link: behaviour type, the IDs of its two nodes and stuff type, follower progress and
 * flags.
 */
using CALLENEX.Graph;

public class LinkSaveSchema : BaseGraphSaveSchema
{
    public LinkBehaviourType BehaviourType;
    public string InNodeID;
    public string OutNodeID;
    public string StuffTypeID;
    public float FollowerProgress;
    public bool IsOverlap;
    public bool IsOverlapWater;
    public bool IsPaidOff;
}
