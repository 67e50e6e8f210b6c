// Stand-in for the Unity engine: Time, advanced by the player loop (one frame = 1/30 s).
namespace UnityEngine
{
	public static class Time
	{
		internal static float now, delta, unscaledNow, fixedNow;
		internal static bool inFixed;
		private static float scale = 1f;

		public static float time { get { return now; } }

		public static float deltaTime { get { return inFixed ? fixedDeltaTime : delta; } }

		public static float timeScale { get { return scale; } set { scale = value; } }

		public static float unscaledTime { get { return unscaledNow; } }

		public static float unscaledDeltaTime { get { return Engine.FrameTime; } }

		public static float fixedTime { get { return fixedNow; } }

		/// <summary>
		/// Always 0.02 and read-only here, while Unity lets fixedDeltaTime be set.
		/// </summary>
		public static float fixedDeltaTime { get { return 0.02f; } }

		public static int frameCount { get; internal set; }

		internal static void Reset()
		{
			now = delta = unscaledNow = fixedNow = 0f;
			inFixed = false;
			scale = 1f;
			frameCount = 0;
		}
	}
}
