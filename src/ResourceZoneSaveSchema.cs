/*
 * Save data for a resource zone: tile count, tile bytes, tile and outside-tile coordinates, and
 * tile sequences keyed by int.
 */
using CALLENEX.Data;
using System.Collections.Generic;

public class ResourceZoneSaveSchema : BaseGraphSaveSchema
{
	public int TilesCount;
	public byte[] TilesBin;
	public readonly List<Vector3IntSaveSchema> Tiles = new();
	public readonly List<Vector3IntSaveSchema> OutsideTiles = new();
	public Dictionary<int, List<TileSequenceItem>> TileSequence = new();
}
