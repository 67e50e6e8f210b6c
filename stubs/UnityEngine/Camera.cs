// Stand-in for the Unity engine: Camera, Canvas and CanvasGroup; they hold values, nothing is drawn.
namespace UnityEngine
{
	public enum RenderMode
	{
		ScreenSpaceOverlay = 0,
		ScreenSpaceCamera = 1,
		WorldSpace = 2
	}

	public class Camera : Behaviour
	{
		// The screen the plain projection assumes.
		private const float screenWidth = 1280f;
		private const float screenHeight = 720f;

		public float fieldOfView = 60f;
		public bool orthographic;

		// The first enabled camera tagged MainCamera, as in the engine.
		public static Camera main
		{
			get
			{
				foreach(Camera cam in FindObjectsOfType<Camera>())
				{
					if(cam.enabled && cam.gameObject.tag == "MainCamera") { return cam; }
				}
				return null;
			}
		}

		// A perspective ray from the camera through the screen point (pixels, origin bottom left).
		public Ray ScreenPointToRay(Vector3 pos)
		{
			float tanHalf = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			float nx = pos.x / screenWidth * 2f - 1f;
			float ny = pos.y / screenHeight * 2f - 1f;
			Vector3 dir = new Vector3(nx * tanHalf * screenWidth / screenHeight, ny * tanHalf, 1f);
			return new Ray(transform.position, transform.rotation * dir);
		}
	}

	public class Canvas : Behaviour
	{
		public RenderMode renderMode;
		public int sortingOrder;
		public Camera worldCamera;
		public float planeDistance = 100f;
	}

	public class CanvasGroup : Behaviour
	{
		public bool interactable = true;
	}
}
