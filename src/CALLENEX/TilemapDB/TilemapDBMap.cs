using System;

namespace CALLENEX.TilemapDB
{
	/// <summary>
	/// The tile bytes of every resource zone, one union-bounds slice per zone.
	/// </summary>
	[Serializable]
	public class TilemapDBMap
	{
		public byte[] Tiles;
	}
}
