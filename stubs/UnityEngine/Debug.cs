// Stand-in for the Unity engine's Debug: writes each log line to the console.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { Console.Out.WriteLine(message); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Console.Out.WriteLine("Warning: " + message); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Console.Out.WriteLine("Error: " + message); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception exception) { Console.Out.WriteLine("Exception: " + exception); }
        public static void LogException(Exception exception, Object context) { LogException(exception); }
        public static void DrawLine(Vector3 start, Vector3 end) { DrawLine(start, end, Color.white); }
        /// <summary>
        /// Writes a text line to the console; Unity instead draws the segment in the Scene view and
        /// nothing on the console.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { Console.Out.WriteLine("DrawLine " + start + " -> " + end + " " + color); }
    }
}
