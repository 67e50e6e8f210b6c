using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Torrobex.Game
{
	/// <summary>
	/// Loads scenes by name in the background and tells how far the load is. Made on first use
	/// and kept across the loads it makes.
	/// </summary>
	public class SceneMgr : MonoBehaviour
	{
		static SceneMgr instance;

		bool loading;
		float progress;

		public static SceneMgr Instance
		{
			get
			{
				if (instance == null)
				{
					GameObject go = new GameObject("SceneMgr");
					DontDestroyOnLoad(go);
					instance = go.AddComponent<SceneMgr>();
				}
				return instance;
			}
		}

		//_____________________________________________________________________________________________
		public void Load(string sceneName)
		{
			loading = true;
			progress = 0f;
			StartCoroutine(LoadCR(sceneName));
		}

		public bool IsLoading()
		{
			return loading;
		}

		/// <summary>
		/// From 0 to 1 while loading.
		/// </summary>
		public float GetProgress()
		{
			return progress;
		}

		//_____________________________________________________________________________________________
		IEnumerator LoadCR(string sceneName)
		{
			AsyncOperation op = SceneManager.LoadSceneAsync(sceneName);
			while (!op.isDone)
			{
				progress = op.progress;
				yield return null;
			}
			progress = 1f;
			loading = false;
		}
	}
}
