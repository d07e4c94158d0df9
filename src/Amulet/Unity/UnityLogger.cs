/*
 * Logger that forwards plain and error messages to Unity's Debug console.
 */
namespace Amulet.Unity {
    public class UnityLogger : ILogger {
        public void Log(object msg) => UnityEngine.Debug.Log(msg);

        public void LogError(object msg) => UnityEngine.Debug.LogError(msg);
    }
}
