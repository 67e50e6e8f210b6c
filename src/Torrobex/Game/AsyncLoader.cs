using System.Collections;
using UnityEngine;

namespace Torrobex.Game
{
	/// <summary>
	/// The background work of the start: Load begins what can run while the splash shows (the
	/// server clock sync), StartPlayerDataAutosave then saves the player record every so often;
	/// the record is also saved when the application pauses. Made on first use and kept across
	/// scene loads.
	/// </summary>
	public class AsyncLoader : MonoBehaviour
	{
		const float autosaveInterval = 30f;

		static AsyncLoader instance;

		Coroutine autosaveCR;

		public static AsyncLoader Instance
		{
			get
			{
				if (instance == null)
				{
					GameObject go = new GameObject("AsyncLoader");
					DontDestroyOnLoad(go);
					instance = go.AddComponent<AsyncLoader>();
				}
				return instance;
			}
		}

		//_____________________________________________________________________________________________
		public void Load()
		{
			TimeMgr.SyncWithServer();
		}

		/// <summary>
		/// Saves the player record every autosaveInterval seconds of real time; a second call
		/// restarts the count.
		/// </summary>
		public void StartPlayerDataAutosave()
		{
			if (autosaveCR != null)
				StopCoroutine(autosaveCR);
			autosaveCR = StartCoroutine(AutosaveCR());
		}

		IEnumerator AutosaveCR()
		{
			while (true)
			{
				yield return new WaitForSecondsRealtime(autosaveInterval);
				if (PlayerData.Exists())
					PlayerData.Instance.Save();
			}
		}

		void OnApplicationPause(bool paused)
		{
			if (paused && PlayerData.Exists())
				PlayerData.Instance.Save();
		}
	}
}
