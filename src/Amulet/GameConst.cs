/*
 * Holds the game-wide constant PPU, fixed at 16.
 */
namespace Amulet
{
    public static class GameConst
    {
        public const int PPU = 16;
    }
}
