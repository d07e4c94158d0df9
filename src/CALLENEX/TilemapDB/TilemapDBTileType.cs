using System;

namespace CALLENEX.TilemapDB
{
	/// <summary>
	/// Flag bits of one tile byte: the main tile and the two nested levels drawn over it.
	/// </summary>
	[Flags]
	public enum TilemapDBTileType : byte
	{
		MAIN = 1,
		LEVEL_ONE = 2,
		LEVEL_TWO = 4,
		SUB_LEVELS = LEVEL_ONE | LEVEL_TWO,
		ALL = MAIN | SUB_LEVELS
	}
}
