// Stand-in for UnityEngine.Debug (Unity engine): writes to the console with a level prefix and keeps the lines for tests (Engine.Log, Engine.ErrorCount).
using System;

namespace UnityEngine
{
    public static class Debug
    {

        public static void Log(object message) { Engine.Write("Log", Format(message)); }
        public static void Log(object message, Object context) { Engine.Write("Log", Format(message)); }
        public static void LogWarning(object message) { Engine.Write("Warning", Format(message)); }
        public static void LogWarning(object message, Object context) { Engine.Write("Warning", Format(message)); }
        public static void LogError(object message) { Engine.Write("Error", Format(message)); }
        public static void LogError(object message, Object context) { Engine.Write("Error", Format(message)); }
        public static void LogException(Exception exception) { Engine.Write("Exception", exception == null ? "null" : exception.ToString()); }
        public static void LogException(Exception exception, Object context) { LogException(exception); }
        public static void LogFormat(string format, params object[] args) { Engine.Write("Log", string.Format(format, args)); }
        public static void LogWarningFormat(string format, params object[] args) { Engine.Write("Warning", string.Format(format, args)); }
        public static void LogErrorFormat(string format, params object[] args) { Engine.Write("Error", string.Format(format, args)); }
        public static void LogFormat(Object context, string format, params object[] args) { LogFormat(format, args); }
        public static void LogWarningFormat(Object context, string format, params object[] args) { LogWarningFormat(format, args); }
        public static void LogErrorFormat(Object context, string format, params object[] args) { LogErrorFormat(format, args); }

        private static string Format(object message) => message == null ? "Null" : message.ToString();
    }
}
