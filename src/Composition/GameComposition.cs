using UnityEngine.SceneManagement;

namespace CALLENEX.Composition
{
    /// <summary>
    /// The game's scenes, listed by name as the engine's build settings list them: "_root" (the
    /// managers and the UI, started first) and "game" (the graph), each made by its builder when loaded.
    /// </summary>
    public static class GameComposition
    {
        public static void RegisterScenes()
        {
            SceneManager.RegisterScene("_root", RootScene.Build);
            SceneManager.RegisterScene("game", GameScene.Build);
        }
    }
}
