// Stand-in for the Unity engine: SceneManager; loading a scene destroys the roots not kept by DontDestroyOnLoad, then raises sceneLoaded.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single = 0,
		Additive = 1
	}

	public struct Scene
	{
		private readonly string sceneName;

		internal Scene(string name) { sceneName = name; }

		public string name { get { return sceneName; } }
	}

	public static class SceneManager
	{
		internal static Scene active = new Scene("");

		// The program's start builds the scene's objects here.
		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

		// Loaded at the end of the frame (the first load, the boot scene, at once).
		public static void LoadScene(string sceneName) { Engine.RequestScene(sceneName); }

		// Loaded at the end of the frame.
		public static AsyncOperation LoadSceneAsync(string sceneName) { return Engine.RequestSceneAsync(sceneName); }

		internal static void Loaded(string name)
		{
			active = new Scene(name);
			if(sceneLoaded != null) { sceneLoaded(active, LoadSceneMode.Single); }
		}

		internal static void Reset()
		{
			active = new Scene("");
			sceneLoaded = null;
		}
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}
