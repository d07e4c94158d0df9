/*
 * Adds tracking of outsider tiles to a resource zone: tiles that dropped out of a construction's
 * radius but still exist on the tilemap. UpdateOutsidersList fills this list, and RemoveOutsiders
 * deletes a few of them per call. The removal overrides keep the list in step with the tilemap,
 * and the save methods store and restore it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class RenovationResourceZone : BaseResourceZone
{
    /// <summary>
    /// Most tiles a single RemoveOutsiders call deletes.
    /// </summary>
    private const int REMOVE_OUTSIDERS_TICK_COUNT = 3;
    private readonly List<Vector3Int> _outsiderTiles = new List<Vector3Int>();

    /// <summary>
    /// Forest zones never get outsiders. ResourceZoneManager uses this to choose which zones join
    /// its removal rotation.
    /// </summary>
    public override bool CanHaveOutsiders()
    {
        if (DataManager.ResourceZones.Forests.Contains(Config))
        {
            return false;
        }

        return true;
    }

    public override void RemoveSingleTile(Vector3Int pos)
    {
        base.RemoveSingleTile(pos);

        RemoveFromOutsidersList(pos);
    }

    public override void RemoveTiles(List<Vector3Int> poses)
    {
        base.RemoveTiles(poses);

        foreach (var pos in poses)
        {
            RemoveFromOutsidersList(pos);
        }
    }

    /// <summary>
    /// Changes the caller's prevInRadiusTiles: every tile still reachable in radius is taken out of
    /// it and out of the outsiders. What remains has left the radius, and each of those still on
    /// the tilemap is added once.
    /// </summary>
    public void UpdateOutsidersList(List<Vector3Int> prevInRadiusTiles, ref BaseResourceZonesConstruction.ResourceZoneRadiusTile[] currInRadiusTiles)
    {
        foreach (var inBoundsTile in currInRadiusTiles.Where(i => i.HasTile && !i.IsUnreachable))
        {
            prevInRadiusTiles.Remove(inBoundsTile.Position);
            _outsiderTiles.Remove(inBoundsTile.Position);
        }

        foreach (var tilInRadius in prevInRadiusTiles)
        {
            if (!_outsiderTiles.Contains(tilInRadius) && _tilemap.HasTile(tilInRadius))
            {
                _outsiderTiles.Add(tilInRadius);
            }
        }
    }

    private void RemoveFromOutsidersList(Vector3Int pos)
    {
        if (_outsiderTiles.Contains(pos))
        {
            _outsiderTiles.Remove(pos);
        }
    }

    /// <summary>
    /// Copies up to the first three outsiders before removing them, since RemoveTiles also deletes
    /// them from _outsiderTiles through this class's override. With five outsiders, the first three
    /// go and two remain.
    /// </summary>
    public void RemoveOutsiders()
    {
        var poses = new List<Vector3Int>();
        for (var i = 0; i < REMOVE_OUTSIDERS_TICK_COUNT; i++)
        {
            if (_outsiderTiles.Count <= i)
            {
                break;
            }

            poses.Add(_outsiderTiles[i]);
        }

        RemoveTiles(poses);
    }

    #region SAVE

    public override ResourceZoneSaveSchema ToSaveSchema()
    {
        var save = base.ToSaveSchema();

        foreach (var tile in _outsiderTiles)
        {
            save.OutsideTiles.Add(new Vector3IntSaveSchema(tile));
        }

        return save;
    }

    /// <summary>
    /// The base state is applied first. A null schema leaves the outsider list untouched, and
    /// otherwise the list is replaced by the saved tiles.
    /// </summary>
    public override void ApplySave(ResourceZoneSaveSchema saveSchema)
    {
        base.ApplySave(saveSchema);
        if (saveSchema == null)
        {
            return;
        }

        _outsiderTiles.Clear();
        foreach (var saveTile in saveSchema.OutsideTiles)
        {
            _outsiderTiles.Add(saveTile.ToVector3Int());
        }
    }

    #endregion
}
