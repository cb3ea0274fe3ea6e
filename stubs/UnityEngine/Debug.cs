// Stand-in for Unity's Debug (logs to standard output) and Gizmos (draws nothing) (engine not available here).
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { Console.Out.WriteLine(message ?? "Null"); }
        public static void Log(object message, Object context) { Log(message); }
        /// <summary>
        /// Warnings and errors print to standard output just like Log, with no mark; Unity marks
        /// their log type.
        /// </summary>
        public static void LogWarning(object message) { Console.Out.WriteLine(message ?? "Null"); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Console.Out.WriteLine(message ?? "Null"); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception exception) { Console.Out.WriteLine(exception.GetType().FullName + ": " + exception.Message + Environment.NewLine + exception.StackTrace); }
        /// <summary>
        /// This draws nothing here; Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static void DrawIcon(Vector3 center, string name) { }
        public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }
}
