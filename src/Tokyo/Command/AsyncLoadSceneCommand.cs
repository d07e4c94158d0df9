using System.Collections;
using UnityEngine.SceneManagement;

namespace Tokyo.Command
{
    /// <summary>Loads a scene beside the loaded ones and completes when it is in.</summary>
    public class AsyncLoadSceneCommand : BaseCommand
    {
        private readonly string _sceneName;

        public AsyncLoadSceneCommand(string sceneName)
        {
            _sceneName = sceneName;
        }

        protected override void ExecInternal() => TokyoRunner.Instance.StartCoroutine(Load());

        private IEnumerator Load()
        {
            yield return SceneManager.LoadSceneAsync(_sceneName, LoadSceneMode.Additive);
            NotifyComplete();
        }
    }
}
