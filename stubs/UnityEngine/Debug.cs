// Stand-in for UnityEngine.Debug: the engine log, written to standard error with a level prefix.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            Write("[Log] ", message);
        }

        public static void LogWarning(object message)
        {
            Write("[Warning] ", message);
        }

        public static void LogError(object message)
        {
            Write("[Error] ", message);
        }

        public static void LogException(Exception exception)
        {
            Write("[Exception] ", exception);
        }

        private static void Write(string prefix, object message)
        {
            // Only the text is written here; Unity's log also keeps a stack trace for each entry.
            Console.Error.WriteLine(prefix + (message == null ? "Null" : message.ToString()));
        }
    }
}
