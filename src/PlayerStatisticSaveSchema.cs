using System;

public class PlayerStatisticSaveSchema : BaseGraphSaveSchema
{
    public int ResourcesExtracted;
    public int LinksCreated;
    public int NodesBuilt;
    public int NodesDestroyed;
    /// <summary>
    /// Nullable so a save with no recorded first launch stays distinct from a real date.
    /// </summary>
    public DateTime? SessionFirstLaunch;
    public int SessionSpendTime;
}
