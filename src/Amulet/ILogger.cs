/*
 * Contract for writing ordinary and error log messages of any object.
 */
namespace Amulet
{
    public interface ILogger
    {
        void Log(object msg);
        void LogError(object msg);
    }
}
