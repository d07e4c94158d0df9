/*
 * Keeps the scene's resource zones, looks one up by config and forwards tile rendering to the
 * selected zones. Every 10 seconds, Update hands one outsider-capable zone a RemoveOutsiders call,
 * cycling through those zones in turn.
 */
using System.Collections.Generic;
using System.Linq;
using CALLENEX.TilemapDB;
using UnityEngine;

public class ResourceZoneManager : MonoBehaviour, IMPTService
{
    private const float REMOVE_OUTSIDERS_TIMEOUT = 10f;

    [SerializeField] private TilemapDB _tilemapDB;
    /// <summary>
    /// Rotation order of the zones that can have outsiders. It is rebuilt in OnEnable.
    /// </summary>
    private List<RenovationResourceZone> _removeOutsidersOrderList;

    [field: SerializeField] public List<BaseResourceZone> ResourceZones { get; private set; } = new List<BaseResourceZone>();

    public TilemapDB TilemapDB => _tilemapDB;

    private float _timeLeftToRemoveOutsiders = REMOVE_OUTSIDERS_TIMEOUT;

    private readonly Vector3 EXTEND_SPLINE_GRID_SIZE = new Vector3(2, 2, 0);
    private readonly Vector3 EXTEND_NODE_GRID_SIZE = new Vector3(1, 1, 0);
    public readonly Vector3 CELL_SIZE = new Vector3(0.5f, 0.5f, 0);

    #region UNITY_EVENTS

    private void OnEnable()
    {
        // Every zone whose CanHaveOutsiders is true must be a RenovationResourceZone, or Cast
        // throws an InvalidCastException.
        _removeOutsidersOrderList = ResourceZones.Where(rz => rz.CanHaveOutsiders()).Cast<RenovationResourceZone>().ToList();
    }

    private void Update()
    {
        HandleRemoveOutsiders();
    }

    #endregion

    #region INIT

    /// <summary>
    /// Find returns null when no zone has this config.
    /// </summary>
    public BaseResourceZone GetResourceZoneByType(ResourceZoneDataSO config)
    {
        return ResourceZones.Find(i => i.Config == config);
    }

    #endregion

    #region REMOVE_OUTSIDERS

    /// <summary>
    /// Each time the timer runs out, the first zone moves to the back and removes its outsiders.
    /// With zones A, B and C, A goes at 10 s, B at 20 s, C at 30 s and A again at 40 s. An empty or
    /// missing list only restarts the timer.
    /// </summary>
    private void HandleRemoveOutsiders()
    {
        _timeLeftToRemoveOutsiders -= Time.deltaTime;

        if (_timeLeftToRemoveOutsiders > 0)
        {
            return;
        }

        if (_removeOutsidersOrderList == null || _removeOutsidersOrderList.Count == 0)
        {
            _timeLeftToRemoveOutsiders = REMOVE_OUTSIDERS_TIMEOUT;
            return;
        }

        var rz = _removeOutsidersOrderList[0];
        _removeOutsidersOrderList.RemoveAt(0);
        _removeOutsidersOrderList.Add(rz);

        rz.RemoveOutsiders();

        _timeLeftToRemoveOutsiders = REMOVE_OUTSIDERS_TIMEOUT;
    }

    #endregion

    #region RENDER_TILES

    /// <summary>
    /// A null filter renders every zone. Otherwise only zones whose config is in the list are
    /// rendered.
    /// </summary>
    public void RenderTiles(BoundsInt bounds, TilemapDBTileType tileType, List<ResourceZoneDataSO> renderResourceZones = null)
    {
        foreach (var rz in ResourceZones)
        {
            if (renderResourceZones == null || renderResourceZones.Contains(rz.Config))
            {
                rz.RenderTiles(bounds, tileType);
            }
        }
    }

    #endregion
}
