// Stand-in of Unity's Debug (UnityEngine): messages to stderr and to Application.logMessageReceived.
using System;
using System.Diagnostics;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        /// <summary>
        /// This is true only when Application.isEditor is true. In Unity it is also true in
        /// development builds.
        /// </summary>
        public static bool isDebugBuild => Application.isEditor;

        public static void Log(object message) => Write(LogType.Log, message);
        /// <summary>
        /// The context object is ignored here and in the other overloads that take one. Unity uses
        /// it to point the editor console at that object.
        /// </summary>
        public static void Log(object message, Object context) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogError(object message, Object context) => Write(LogType.Error, message);
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
        public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, string.Format(format, args));
        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args));
        public static void LogException(Exception exception) => LogException(exception, null);

        public static void LogException(Exception exception, Object context)
            => Write(LogType.Exception, $"{exception.GetType().Name}: {exception.Message}", exception.StackTrace ?? "");

        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message); }

        /// <summary>Lines are drawn in the editor's scene view only: nothing to draw here.</summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0f, bool depthTest = true) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f, bool depthTest = true) { }

        static void Write(LogType type, object message)
            => Write(type, message?.ToString() ?? "Null", type == LogType.Log || type == LogType.Warning ? "" : new StackTrace(2, true).ToString());

        static void Write(LogType type, string condition, string stackTrace)
        {
            lock (Console.Error)
            {
                Console.Error.WriteLine(type == LogType.Log ? condition : $"{type}: {condition}");
                if (type == LogType.Exception) Console.Error.WriteLine(stackTrace);
            }
            Application.RaiseLog(condition, stackTrace, type);
        }
    }
}
