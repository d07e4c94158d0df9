/*
 * Counts player actions and play time for the end-game summary, and carries them to and from save
 * data.
 */
using System;

public class PlayerStatisticManager : IMPTService {
    public DateTime? SessionFirstLaunch => _sessionFirstLaunch;
    
    private int _resourcesExtracted;
    private int _linksCreated;
    private int _nodesBuilt;
    private int _nodesDestroyed;
    
    private DateTime? _sessionFirstLaunch;
    private int _sessionSpendTime;
    /// <summary>
    /// Real-time mark of when play time was last added to _sessionSpendTime. It starts at 0, so the
    /// first save counts from application start.
    /// </summary>
    private float _sessionRecordedTime;

    public void ResourcesExtractedInc(int amount) {
        _resourcesExtracted += amount;
    }

    public void LinksCreatedInc() {
        _linksCreated++;
    }
    
    public void NodesBuiltInc() {
        _nodesBuilt++;
    }
    
    public void NodesDestroyedInc() {
        _nodesDestroyed++;
    }

    public void SetSessionFirstLaunch() {
        _sessionFirstLaunch = DateTime.Now;
    }

    /// <summary>
    /// Maps end-game message step IDs to display text. Any other ID gives an empty string, and a
    /// missing first-launch date shows today's date.
    /// </summary>
    public string GetAsText(string stepID) {
        return stepID switch {
            "term.endgame.message.02" => _resourcesExtracted.ToString(),
            "term.endgame.message.03" => _linksCreated.ToString(),
            "term.endgame.message.04" => _nodesBuilt.ToString(),
            "term.endgame.message.05" => _nodesDestroyed.ToString(),
            "term.endgame.message.06" => _sessionFirstLaunch?.ToShortDateString() ?? DateTime.Now.ToShortDateString(),
            "term.endgame.message.07" => StringHelper.ParseTimeHours(_sessionSpendTime),
            _ => string.Empty
        };
    }
    
    public PlayerStatisticSaveSchema ToSaveSchema() {
        // Adds whole seconds since the last mark, then moves the mark to now, so repeated saves
        // don't count the same time twice. For example, mark 100.0 and now 130.8 add 30, and the
        // 0.8 is not carried over.
        _sessionSpendTime += (int)(UnityEngine.Time.realtimeSinceStartup - _sessionRecordedTime);
        _sessionRecordedTime = UnityEngine.Time.realtimeSinceStartup;
        
        
        return new PlayerStatisticSaveSchema {
            ResourcesExtracted = _resourcesExtracted,
            LinksCreated = _linksCreated,
            NodesBuilt = _nodesBuilt,
            NodesDestroyed = _nodesDestroyed,
            SessionFirstLaunch = _sessionFirstLaunch,
            SessionSpendTime = _sessionSpendTime
        };
    }
    
    /// <summary>
    /// The real-time mark is not touched here, so the next save still adds the time since the last
    /// save or application start.
    /// </summary>
    public void ApplySave(PlayerStatisticSaveSchema saveSchema) {
        _resourcesExtracted = saveSchema.ResourcesExtracted;
        _linksCreated = saveSchema.LinksCreated;
        _nodesBuilt = saveSchema.NodesBuilt;
        _nodesDestroyed = saveSchema.NodesDestroyed;
        _sessionFirstLaunch = saveSchema.SessionFirstLaunch;
        _sessionSpendTime = saveSchema.SessionSpendTime;
    }
}
