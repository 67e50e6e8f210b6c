using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Remote settings laid over the loaded configs. Each changed config is written back to its
/// original values by Unmodify; the last profile applied is kept with the record so it can be
/// applied again when the next request fails.
/// </summary>
[Serializable]
public class PlayerMods : ISerializationCallbackReceiver
{
	/// <summary>
	/// One JSON string per config, or per config entry by its id; each string holds only the fields
	/// it changes.
	/// </summary>
	[Serializable]
	public class Profile : ISerializationCallbackReceiver
	{
		[Serializable]
		class Entry
		{
			public string table;
			public string key;
			public string value;
		}

		public string progressionConfigStr;
		public string globalConfigStr;
		public string prestigeConfigStr;
		public string captainsLogConfigStr;
		public string storeConfigStr;
		public string questsConfigStr;
		public string crewConfigStr;

		public Dictionary<string, string> prestigeItemInfos = new Dictionary<string, string>();
		public Dictionary<string, string> chestTierInfos = new Dictionary<string, string>();
		public Dictionary<string, string> levelConfigs = new Dictionary<string, string>();
		public Dictionary<string, string> storeItemInfos = new Dictionary<string, string>();
		public Dictionary<string, string> questInfos = new Dictionary<string, string>();

		/// <summary>
		/// The serializer keeps no dictionaries, so their entries travel through this list.
		/// </summary>
		[SerializeField]
		List<Entry> entries = new List<Entry>();

		Dictionary<string, string> GetTable(string table)
		{
			switch (table)
			{
				case "prestigeItems": return prestigeItemInfos;
				case "chestTiers": return chestTierInfos;
				case "levels": return levelConfigs;
				case "storeItems": return storeItemInfos;
				case "quests": return questInfos;
			}
			return null;
		}

		void WriteTable(string table)
		{
			foreach (KeyValuePair<string, string> pair in GetTable(table))
			{
				entries.Add(new Entry() { table = table, key = pair.Key, value = pair.Value });
			}
		}

		public void OnBeforeSerialize()
		{
			entries.Clear();
			WriteTable("prestigeItems");
			WriteTable("chestTiers");
			WriteTable("levels");
			WriteTable("storeItems");
			WriteTable("quests");
		}

		public void OnAfterDeserialize()
		{
			if (prestigeItemInfos == null) prestigeItemInfos = new Dictionary<string, string>();
			if (chestTierInfos == null) chestTierInfos = new Dictionary<string, string>();
			if (levelConfigs == null) levelConfigs = new Dictionary<string, string>();
			if (storeItemInfos == null) storeItemInfos = new Dictionary<string, string>();
			if (questInfos == null) questInfos = new Dictionary<string, string>();

			prestigeItemInfos.Clear();
			chestTierInfos.Clear();
			levelConfigs.Clear();
			storeItemInfos.Clear();
			questInfos.Clear();
			foreach (Entry entry in entries)
			{
				Dictionary<string, string> target = GetTable(entry.table);
				if (target != null)
				{
					target[entry.key] = entry.value;
				}
			}
		}
	}

	/// <summary>
	/// A config that was changed and the JSON of its values from before.
	/// </summary>
	class Original
	{
		public object target;
		public string json;
	}

	public Profile modified;
	/// <summary>
	/// False when modified holds no profile; the serializer cannot store a null field.
	/// </summary>
	[SerializeField]
	bool hasModified;

	[NonSerialized]
	List<Original> originals = new List<Original>();

	/// <summary>
	/// True while a profile is applied in this session.
	/// </summary>
	public bool IsModified()
	{
		return originals.Count > 0;
	}

	/// <summary>
	/// Undoes any applied profile, then lays this one over the configs.
	/// </summary>
	public void Modify(Profile profile)
	{
		if (profile == null)
		{
			return;
		}
		Unmodify();

		Apply(ProgressionConfig.GetInstance(), profile.progressionConfigStr);
		Apply(GlobalConfig.GetInstance(), profile.globalConfigStr);
		Apply(CaptainsLogConfig.GetInstance(), profile.captainsLogConfigStr);
		Apply(QuestsConfig.GetInstance(), profile.questsConfigStr);
		Apply(CrewConfig.GetInstance(), profile.crewConfigStr);

		PrestigeConfig prestigeConfig = PrestigeConfig.GetInstance();
		Apply(prestigeConfig, profile.prestigeConfigStr);
		if (prestigeConfig != null)
		{
			foreach (KeyValuePair<string, string> pair in profile.prestigeItemInfos)
			{
				Apply(prestigeConfig.GetInfo(pair.Key), pair.Value);
			}
		}

		StoreConfig storeConfig = StoreConfig.GetInstance();
		Apply(storeConfig, profile.storeConfigStr);
		if (storeConfig != null)
		{
			foreach (KeyValuePair<string, string> pair in profile.storeItemInfos)
			{
				Apply(storeConfig.GetStoreItem(pair.Key), pair.Value);
			}
		}

		ChestTiersConfig chestTiersConfig = ChestTiersConfig.GetInstance();
		if (chestTiersConfig != null)
		{
			foreach (KeyValuePair<string, string> pair in profile.chestTierInfos)
			{
				Apply(chestTiersConfig.GetInfo(pair.Key), pair.Value);
			}
		}

		AllLevelsConfig levelsConfig = AllLevelsConfig.GetInstance();
		if (levelsConfig != null && levelsConfig.configs != null)
		{
			foreach (KeyValuePair<string, string> pair in profile.levelConfigs)
			{
				Apply(levelsConfig.configs.Find(x => x != null && x.id == pair.Key), pair.Value);
			}
		}

		QuestsConfig questsConfig = QuestsConfig.GetInstance();
		if (questsConfig != null)
		{
			foreach (KeyValuePair<string, string> pair in profile.questInfos)
			{
				Apply(questsConfig.GetInfo(pair.Key), pair.Value);
			}
		}

		modified = profile;
		hasModified = true;
	}

	/// <summary>
	/// Writes every changed config back to its values from before. The stored profile is kept.
	/// </summary>
	public void Unmodify()
	{
		for (int i = originals.Count - 1; i >= 0; i--)
		{
			JsonUtility.FromJsonOverwrite(originals[i].json, originals[i].target);
		}
		originals.Clear();
	}

	/// <summary>
	/// The progression config has been changed elsewhere: the remote progression values are taken
	/// off, and not applied again with the stored profile.
	/// </summary>
	public void ResetProgression()
	{
		Original original = originals.Find(x => x.target is ProgressionConfig);
		if (original != null)
		{
			JsonUtility.FromJsonOverwrite(original.json, original.target);
			originals.Remove(original);
		}
		if (modified != null)
		{
			modified.progressionConfigStr = null;
		}
	}

	void Apply(object target, string json)
	{
		if (target == null || string.IsNullOrEmpty(json))
		{
			return;
		}
		// The values from before the first change are the ones kept.
		if (!originals.Exists(x => x.target == target))
		{
			originals.Add(new Original() { target = target, json = JsonUtility.ToJson(target) });
		}
		JsonUtility.FromJsonOverwrite(json, target);
	}

	public void OnBeforeSerialize()
	{
	}

	public void OnAfterDeserialize()
	{
		if (!hasModified)
		{
			modified = null;
		}
		if (originals == null)
		{
			originals = new List<Original>();
		}
	}
}
