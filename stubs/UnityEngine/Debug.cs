// Stand-in for UnityEngine.Debug: writes the log to the console and hands each entry to Application.logMessageReceived.
using System;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        /// <summary>Stand-in: false, as in a release player, unless the host sets it.</summary>
        public static bool isDebugBuild { get; set; }

        public static void Log(object message) { Write(LogType.Log, message); }
        public static void Log(object message, Object context) { Write(LogType.Log, message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception, exception.StackTrace); }

        public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color)) { }

        private static void Write(LogType type, object message, string stackTrace = "")
        {
            var text = message is Exception e ? e.GetType().Name + ": " + e.Message : message?.ToString() ?? "Null";
            Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
            Application.Report(text, stackTrace ?? "", type);
        }
    }
}
