// Stand-in for the Unity engine: Input; one pointer (mouse or one touch) that the host presses, moves and releases.
namespace UnityEngine
{
	public static class Input
	{
		private static Vector3 position;
		private static bool held;
		private static int downFrame = -1;
		private static int upFrame = -1;

		public static Vector3 mousePosition { get { return position; } }

		public static bool GetMouseButton(int button) { return button == 0 && held; }

		// True on the first frame after the press only, as a device reports it.
		public static bool GetMouseButtonDown(int button) { return button == 0 && Time.frameCount == downFrame; }

		// True on the first frame after the release only.
		public static bool GetMouseButtonUp(int button) { return button == 0 && Time.frameCount == upFrame; }

		internal static void Press(Vector3 at)
		{
			position = at;
			held = true;
			downFrame = Time.frameCount + 1;
		}

		internal static void Move(Vector3 at) { position = at; }

		internal static void Release()
		{
			held = false;
			upFrame = Time.frameCount + 1;
		}

		internal static void Reset()
		{
			position = Vector3.zero;
			held = false;
			downFrame = upFrame = -1;
		}
	}
}
