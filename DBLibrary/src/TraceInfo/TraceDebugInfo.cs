using System;

namespace TraceInfo
{
    public enum EN_WARN_LEVEL
    {
        EN_DEBUG,
        ERROR
    }

    /// <summary>
    /// The project's logger: one line on standard error for each call, with time, level and message.
    /// </summary>
    public static class TraceDebugInfo
    {
        public static void TraceOuPut(EN_WARN_LEVEL level, string message, bool bWrite)
        {
            Console.Error.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss} [{level}] {message}");
        }
    }
}
