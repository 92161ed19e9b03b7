// Stand-in for the Unity engine: Debug and LogType (one standard-output line per message, with its level; raises Application.logMessageReceived).
using System;

namespace UnityEngine
{
    public enum LogType { Error, Warning, Log }

    public static class Debug
    {
        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        /// <summary>Pauses the editor in the engine; here it is only written to the log.</summary>
        public static void Break() => Write(LogType.Log, "Debug.Break");

        static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message is Exception e ? e.GetType().Name + ": " + e.Message : message.ToString();
            string stack = message is Exception ex ? ex.StackTrace ?? "" : "";
            Console.WriteLine("[" + type + "] " + text);
            Application.RaiseLog(text, stack, type);
        }
    }
}
