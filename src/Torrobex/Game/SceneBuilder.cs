using UnityEngine;
using UnityEngine.SceneManagement;

namespace Torrobex.Game
{
	/// <summary>
	/// purpose: builds the root objects of each scene when it is loaded, from the scene's prefab
	/// under Resources/Scenes. The prefab's children are the scene's roots, kept inactive in the
	/// prefab so that they wake up as roots, one after another in the prefab's order.
	/// </summary>
	public static class SceneBuilder
	{
		[RuntimeInitializeOnLoadMethod]
		static void Init()
		{
			SceneManager.sceneLoaded += OnSceneLoaded;
		}

		//_____________________________________________________________________________________________
		static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
		{
			GameObject prefab = Resources.Load<GameObject>("Scenes/" + scene.name);
			if (prefab == null)
				return;

			// One instance keeps the references between the roots; the holder is dropped after.
			Transform holder = Object.Instantiate(prefab).transform;
			while (holder.childCount > 0)
			{
				Transform root = holder.GetChild(0);
				root.SetParent(null, false);
				root.gameObject.SetActive(true);
			}
			Object.Destroy(holder.gameObject);
		}
	}
}
