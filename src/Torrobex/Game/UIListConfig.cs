using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Torrobex.Game
{
	/// <summary>
	/// Names the view of each screen: the Resources path of the prefab that UIMgr.Open makes for a
	/// screen name. Loaded from Resources/UIListConfig.
	/// </summary>
	[CreateAssetMenu(fileName = "Assets/Resources/UIListConfig", menuName = "Torrobex Config/UI List")]
	public class UIListConfig : ScriptableObject
	{
		[Serializable]
		public class Entry
		{
			public string name;
			public string path;
		}

		public List<Entry> uis = new List<Entry>();

		[NonSerialized]
		readonly Dictionary<string, GameObject> loaded = new Dictionary<string, GameObject>();

		static UIListConfig instance;

		public static UIListConfig Instance
		{
			get
			{
				if (instance == null)
				{
					instance = Resources.Load<UIListConfig>("UIListConfig");
				}
				return instance;
			}
		}

		//_____________________________________________________________________________________________
		/// <summary>
		/// The view of the named screen, loaded on first use; null for a name not listed or a path
		/// that holds no prefab.
		/// </summary>
		public GameObject GetView(string uiName)
		{
			GameObject view;
			if (loaded.TryGetValue(uiName, out view))
				return view;

			Entry entry = uis.Find(x => x.name == uiName);
			if (entry == null)
				return null;

			view = Resources.Load<GameObject>(entry.path);
			loaded[uiName] = view;
			return view;
		}

		/// <summary>
		/// Loads every listed view ahead of use, one a frame, reporting the share done from 0 to 1.
		/// </summary>
		public IEnumerator LoadAsyncCR(Action<float> onProgress)
		{
			for (int i = 0; i < uis.Count; i++)
			{
				GetView(uis[i].name);
				if (onProgress != null)
				{
					onProgress((float)(i + 1) / uis.Count);
				}
				yield return null;
			}
		}
	}
}
