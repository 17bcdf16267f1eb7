// Stand-in for Unity's UnityEngine.Debug: writes to the console (silenced by EngineLoop.LogToConsole); errors are also kept in EngineLoop.Errors.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static bool isDebugBuild { get { return true; } }

        static void Write(string kind, object message)
        {
            if (kind != null) EngineLoop.Errors.Add(message?.ToString());
            if (!EngineLoop.LogToConsole) return;
            if (kind == null) Console.WriteLine(message ?? "Null");
            else Console.Error.WriteLine(kind + ": " + message);
        }

        public static void Log(object message) { Write(null, message); }
        public static void Log(object message, Object context) { Write(null, message); }
        public static void LogFormat(string format, params object[] args) { Write(null, string.Format(format, args)); }
        public static void LogWarning(object message) { if (EngineLoop.LogToConsole) Console.WriteLine("Warning: " + message); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Write("Error", message); }
        public static void LogError(object message, Object context) { Write("Error", message); }
        public static void LogException(Exception exception) { Write("Exception", exception); }
        public static void Assert(bool condition) { if (!condition) Write("Assertion failed", ""); }
        public static void Assert(bool condition, object message) { if (!condition) Write("Assertion failed", message); }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
    }
}
