using CALLENEX.Composition;
using UnityEngine;

/// <summary>
/// Does the engine's part: lists the game's scenes and runs the frame loop from "_root" until the game
/// quits. With --write-classic-map PATH it writes the classic map through the game's TilemapDB instead.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        if (args.Length == 2 && args[0] == "--write-classic-map")
        {
            ClassicMap.Write(args[1]);
            return;
        }

        GameComposition.RegisterScenes();
        EngineLoop.Run("_root");
    }
}
