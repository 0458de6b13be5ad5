// Stand-in for the data server's logger: writes each message, with its severity, as one line to the console.
using System;

namespace Atlas.Infrastructure.Common
{
    public enum EventSeverity
    {
        Emergency,
        Error,
        Info
    }

    public static class LoggerHelper
    {
        public static void WriteMessage(string message, EventSeverity severity)
        {
            Console.WriteLine("[{0}] {1}", severity, message);
        }

        public static void WriteDebugMessage(string message)
        {
            Console.WriteLine("[Debug] {0}", message);
        }
    }
}
