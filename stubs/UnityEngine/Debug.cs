// Stands in for UnityEngine.Debug: logs go to standard error so the screen on standard output stays readable.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		static readonly bool s_Quiet = Environment.GetEnvironmentVariable("GAME_QUIET") == "1";
		static void Write(string kind, object m) { if (!s_Quiet) Console.Error.WriteLine(kind + (m == null ? "Null" : m.ToString())); }
		public static void Log(object message) { Write("", message); }
		public static void LogFormat(string format, params object[] args) { Write("", string.Format(format, args)); }
		public static void LogError(object message) { Write("Error: ", message); }
		public static void LogException(Exception e) { Write("Exception: ", e); }
	}
}
