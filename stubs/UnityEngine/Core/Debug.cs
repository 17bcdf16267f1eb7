// Stand-in for Unity's UnityEngine.Debug: writes to the console (silenced by EngineLoop.LogToConsole); errors are also kept in EngineLoop.Errors.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        static void Write(string kind, object message)
        {
            if (kind != null) EngineLoop.Errors.Add(message?.ToString());
            if (!EngineLoop.LogToConsole) return;
            if (kind == null) Console.WriteLine(message ?? "Null");
            else Console.Error.WriteLine(kind + ": " + message);
        }

        public static void Log(object message) { Write(null, message); }
        public static void LogWarning(object message) { if (EngineLoop.LogToConsole) Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Write("Error", message); }
        public static void LogException(Exception exception) { Write("Exception", exception); }
    }
}
