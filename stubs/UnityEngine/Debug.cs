// Stand-in for the Unity engine: Debug, logging one line each to standard output.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) { Write("", message); }

		public static void LogFormat(string format, params object[] args) { Write("", string.Format(format, args)); }

		public static void LogFormat(Object context, string format, params object[] args) { Write("", string.Format(format, args)); }

		public static void LogWarning(object message) { Write("Warning: ", message); }

		public static void LogError(object message) { Write("Error: ", message); }

		public static void LogException(Exception exception)
		{
			// Only the first line of the stack trace is written; Unity logs the whole trace.
			string at = exception.StackTrace == null ? "" : exception.StackTrace.Trim().Split('\n')[0].Trim();
			Write("Exception: ", exception.GetType().Name + ": " + exception.Message + " " + at);
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }

		private static void Write(string prefix, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			Console.WriteLine(prefix + text.Replace("\r", "").Replace("\n", " | "));
		}
	}
}
