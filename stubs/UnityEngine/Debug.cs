// Stand-in for the Unity engine: the log, passed to the registered log callback.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unity also defines Assert as 1; this stub has no such member.
    /// </summary>
    public enum LogType
    {
        Error = 0,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Write(LogType.Log, Convert.ToString(message), string.Empty);
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, Convert.ToString(message), string.Empty);
        }

        internal static void LogException(Exception e)
        {
            Write(LogType.Exception, e.GetType().Name + ": " + e.Message, e.StackTrace ?? string.Empty);
        }

        internal static void LogError(string message)
        {
            Write(LogType.Error, message, string.Empty);
        }

        internal static void Write(LogType type, string message, string stackTrace)
        {
            if (type == LogType.Log)
            {
                Console.Error.WriteLine(message);
            }
            else
            {
                Console.Error.WriteLine(type + ": " + message + (stackTrace.Length > 0 ? Environment.NewLine + stackTrace : string.Empty));
            }
            Application.LogCallback callback = Application.logCallback;
            if (callback != null)
            {
                callback(message, stackTrace, type);
            }
        }
    }
}
