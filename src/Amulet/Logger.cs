/*
 * Static logging front end that uses the logger given to Init, or DefaultLogger when none or null
 * was given.
 */
namespace Amulet
{
    public static class Logger
    {
        private static ILogger _logger;
        private static readonly ILogger _defaultLogger = new DefaultLogger();

        public static void Init(ILogger logger)
        {
            _logger = logger;
        }

        private static ILogger GetLogger()
        {
            return _logger ?? _defaultLogger;
        }

        public static void Log(params object[] objs)
        {
            // Arguments are joined with spaces: Log("hp", 5) sends "INFO: hp 5".
            GetLogger().Log("INFO: " + string.Join(" ", objs));
        }

        public static void LogError(params object[] objs)
        {
            GetLogger().LogError("ERROR: " + string.Join(" ", objs));
        }
    }
}
