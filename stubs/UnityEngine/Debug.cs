// Stand-in for Unity's UnityEngine.Debug (engine host, not rebuilt): log calls print to the console; draw calls do nothing.
using System;

namespace UnityEngine
{
    public enum LogType { Error, Warning = 2, Log, Exception }

    public static class Debug
    {
        static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            string line = type == LogType.Log ? text : type + ": " + text;
            Console.WriteLine(line);
        }

        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        /// <summary>
        /// The context argument is ignored here; in Unity it ties the console entry to that object.
        /// </summary>
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogError(object message, Object context) => Write(LogType.Error, message);
        public static void LogException(Exception exception, Object context)
        {
            EngineLoop.Exceptions.Add(exception);
            Write(LogType.Exception, exception);
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
    }
}
