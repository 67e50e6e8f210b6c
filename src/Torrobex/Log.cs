namespace Torrobex
{
	/// <summary>
	/// The framework's log lines, written through the engine's log.
	/// </summary>
	public static class Log
	{
		public static void Debug(string message)
		{
			UnityEngine.Debug.Log(message);
		}

		public static void Warning(string message)
		{
			UnityEngine.Debug.LogWarning(message);
		}

		public static void Error(string message)
		{
			UnityEngine.Debug.LogError(message);
		}
	}
}
