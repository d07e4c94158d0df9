/*
 * Unloads a named scene through a coroutine on the shared runner, and completes the command only
 * once the asynchronous unload has finished.
 */
using System.Collections;
using UnityEngine.SceneManagement;

namespace Tokyo.Command
{
    /// <summary>Unloads a loaded scene and completes when it is gone.</summary>
    public class UnloadSceneCommand : BaseCommand
    {
        private readonly string _sceneName;

        public UnloadSceneCommand(string sceneName)
        {
            _sceneName = sceneName;
        }

        protected override void ExecInternal() => TokyoRunner.Instance.StartCoroutine(Unload());

        private IEnumerator Unload()
        {
            // The coroutine resumes after the unload operation is done.
            yield return SceneManager.UnloadSceneAsync(_sceneName);
            NotifyComplete();
        }
    }
}
