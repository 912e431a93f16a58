// Stand-in for Unity's Debug and logging: messages go to stdout/stderr and to Application.logMessageReceived.
using System;
using System.Diagnostics;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        private static readonly object consoleGate = new object();

        // Host switch: false keeps the console quiet (the log events are still raised).
        internal static bool toConsole = true;

        /// <summary>
        /// This is always true in this stub. In Unity it is true in the Editor and in development
        /// builds, but false in release players.
        /// </summary>
        public static bool isDebugBuild => true;

        internal static void Write(LogType type, string message, string stackTrace)
        {
            message ??= "Null";
            if (toConsole)
            {
                lock (consoleGate)
                {
                    if (type == LogType.Log) Console.Out.WriteLine(message);
                    else
                    {
                        string prefix = type == LogType.Warning ? "Warning: " : type == LogType.Exception ? "Exception: " : type == LogType.Assert ? "Assert: " : "Error: ";
                        Console.Error.WriteLine(prefix + message);
                    }
                }
            }
            Application.RaiseLog(message, stackTrace ?? string.Empty, type);
        }

        private static string Text(object message) => message == null ? "Null" : message.ToString();

        public static void Log(object message) => Write(LogType.Log, Text(message), null);
        /// <summary>
        /// Every overload here ignores the context object. Unity uses it to link the console entry
        /// to that object.
        /// </summary>
        public static void Log(object message, Object context) => Write(LogType.Log, Text(message), null);
        public static void LogWarning(object message) => Write(LogType.Warning, Text(message), null);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, Text(message), null);
        public static void LogError(object message) => Write(LogType.Error, Text(message), null);
        public static void LogError(object message, Object context) => Write(LogType.Error, Text(message), null);

        public static void LogException(Exception exception) => LogException(exception, null);

        public static void LogException(Exception exception, Object context)
        {
            if (exception == null) { Write(LogType.Exception, "NullReferenceException: exception is null", null); return; }
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.ToString());
        }
    }
}
