using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Torrobex.Game
{
	/// <summary>
	/// Keeps copies of the prefabs that PrefabPoolConfig names, so effects and shots are not made
	/// anew each time. Spare copies wait inactive under one inactive root; Get hands one out
	/// (making another when none is spare) and Release takes it back.
	/// </summary>
	public static class PrefabPool
	{
		class Item
		{
			public string name;
			public GameObject go;
			public bool inUse;
		}

		static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		static readonly List<Item> items = new List<Item>();
		static Transform root;

		//_____________________________________________________________________________________________
		/// <summary>
		/// Makes the configured copies, one entry after another on the owner, reporting the share
		/// done from 0 to 1. With keepOnLoad the spare copies outlive scene loads.
		/// </summary>
		public static IEnumerator InitFromConfigCR(MonoBehaviour owner, bool keepOnLoad, Action<float> onProgress)
		{
			PrefabPoolConfig config = Resources.Load<PrefabPoolConfig>("PrefabPoolConfig");
			if (config == null)
				yield break;

			if (root == null)
			{
				GameObject rootObj = new GameObject("PrefabPool");
				rootObj.SetActive(false);
				if (keepOnLoad)
					UnityEngine.Object.DontDestroyOnLoad(rootObj);
				root = rootObj.transform;
			}

			for (int i = 0; i < config.entries.Count; i++)
			{
				PrefabPoolConfig.Entry entry = config.entries[i];
				if (entry.prefab != null)
				{
					prefabs[entry.name] = entry.prefab;
					yield return owner.StartCoroutine(FillCR(entry));
				}

				if (onProgress != null)
					onProgress((float)(i + 1) / config.entries.Count);
			}
		}

		static IEnumerator FillCR(PrefabPoolConfig.Entry entry)
		{
			for (int i = 0; i < entry.count; i++)
			{
				AddItem(entry.name, entry.prefab);
				yield return null;
			}
		}

		//_____________________________________________________________________________________________
		/// <summary>
		/// A copy of the named prefab, taken out of the pool and still inactive, for the caller to
		/// place and activate; null for a name the pool does not know.
		/// </summary>
		public static GameObject Get(string name)
		{
			if (string.IsNullOrEmpty(name))
				return null;

			// Copies destroyed with their scene are forgotten.
			items.RemoveAll(x => x.go == null);

			Item item = items.Find(x => !x.inUse && x.name == name);
			if (item == null)
			{
				GameObject prefab;
				if (!prefabs.TryGetValue(name, out prefab))
					return null;
				item = AddItem(name, prefab);
			}

			item.inUse = true;
			item.go.transform.SetParent(null);
			return item.go;
		}

		/// <summary>
		/// Takes a copy back, inactive. An object the pool did not make is destroyed.
		/// </summary>
		public static void Release(GameObject go)
		{
			Item item = items.Find(x => x.go == go);
			if (item == null || root == null)
			{
				UnityEngine.Object.Destroy(go);
				return;
			}

			item.inUse = false;
			go.SetActive(false);
			go.transform.SetParent(root, false);
		}

		static Item AddItem(string name, GameObject prefab)
		{
			GameObject go = UnityEngine.Object.Instantiate(prefab, root);
			go.SetActive(false);
			go.name = name;

			Item item = new Item() { name = name, go = go, inUse = false };
			items.Add(item);
			return item;
		}
	}
}
