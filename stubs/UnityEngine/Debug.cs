// Stand-in for UnityEngine.Debug: writes to the console while Enabled.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static bool Enabled = true;
        public static void Log(object message) => Write(message);
        public static void LogFormat(string format, params object[] args) => Write(string.Format(format, args));
        /// <summary>
        /// Prints a console line with a text prefix, while Unity logs this at error severity.
        /// </summary>
        public static void LogError(object message) => Write("Error: " + message);
        public static void LogException(Exception exception) => Write("Exception: " + exception);
        static void Write(object message) { if (Enabled) Console.WriteLine(message); }
    }
}
