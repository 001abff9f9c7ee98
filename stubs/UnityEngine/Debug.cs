// Stand-in for UnityEngine.Debug (Unity engine): log calls print to the console; Draw* draw nothing.
using System;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
        public UnityException(string message, Exception inner) : base(message, inner) { }
    }

    public static class Debug
    {
        private static readonly object s_Lock = new object();

        /// <summary>
        /// Always true in this stub, unlike Unity, which returns false in a non-development player
        /// build.
        /// </summary>
        public static bool isDebugBuild { get { return true; } }

        private static void Write(LogType type, string text)
        {
            lock (s_Lock)
            {
                switch (type)
                {
                    case LogType.Log: Console.WriteLine(text); break;
                    case LogType.Warning: Console.WriteLine("Warning: " + text); break;
                    case LogType.Assert: Console.WriteLine("Assertion failed: " + text); break;
                    case LogType.Exception: Console.WriteLine("Exception: " + text); break;
                    default: Console.WriteLine("Error: " + text); break;
                }
            }
        }

        private static string Text(object message) { return message == null ? "Null" : message.ToString(); }

        public static void Log(object message) { Write(LogType.Log, Text(message)); }
        /// <summary>
        /// The context object is ignored in this stub and in every overload below that takes one,
        /// unlike Unity, where it links the message to that object in the Console.
        /// </summary>
        public static void Log(object message, Object context) { Write(LogType.Log, Text(message)); }
        public static void LogWarning(object message) { Write(LogType.Warning, Text(message)); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, Text(message)); }
        public static void LogError(object message) { Write(LogType.Error, Text(message)); }
        public static void LogError(object message, Object context) { Write(LogType.Error, Text(message)); }
        public static void LogAssertion(object message) { Write(LogType.Assert, Text(message)); }

        public static void LogException(Exception exception) { LogException(exception, null); }

        public static void LogException(Exception exception, Object context)
        {
            Write(LogType.Exception, exception == null ? "Null" : exception.ToString());
        }

        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
        public static void LogFormat(Object context, string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
        public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
        public static void LogWarningFormat(Object context, string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
        public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
        public static void LogErrorFormat(Object context, string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }

        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, Text(message)); }
        public static void Assert(bool condition, object message, Object context) { if (!condition) Write(LogType.Assert, Text(message)); }
        public static void Assert(bool condition, Object context) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
        public static void AssertFormat(bool condition, string format, params object[] args) { if (!condition) Write(LogType.Assert, string.Format(format, args)); }

        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
        /// <summary>
        /// Does nothing in this stub, unlike Unity, where it pauses the editor.
        /// </summary>
        public static void Break() { }
    }
}
