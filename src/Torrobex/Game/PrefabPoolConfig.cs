using System;
using System.Collections.Generic;
using UnityEngine;

namespace Torrobex.Game
{
	/// <summary>
	/// The prefabs that PrefabPool keeps ready, each under the name Get is called with, and how
	/// many copies are made ahead. Loaded from Resources/PrefabPoolConfig.
	/// </summary>
	[CreateAssetMenu(fileName = "Assets/Resources/PrefabPoolConfig", menuName = "Torrobex Config/Prefab Pool")]
	public class PrefabPoolConfig : ScriptableObject
	{
		[Serializable]
		public class Entry
		{
			public string name;
			public GameObject prefab;
			public int count = 1;
		}

		public List<Entry> entries = new List<Entry>();
	}
}
