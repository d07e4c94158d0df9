/*
 * Fallback logger writing normal and error messages alike to standard output.
 */
using System;

namespace Amulet
{
    public class DefaultLogger : ILogger
    {
        public void Log(object msg)
        {
            Console.WriteLine(msg);
        }

        public void LogError(object msg)
        {
            Console.WriteLine(msg);
        }
    }
}
