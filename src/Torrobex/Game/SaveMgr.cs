using System;
using System.IO;
using UnityEngine;

namespace Torrobex.Game
{
	/// <summary>
	/// The numbered cheat save slots: copies of the player record kept as files beside the game's
	/// data, at persistentDataPath/cheat_save_&lt;num&gt;.json.
	/// </summary>
	public static class SaveMgr
	{
		static string CheatPath(int saveNum)
		{
			return Path.Combine(Application.persistentDataPath, "cheat_save_" + saveNum + ".json");
		}

		public static void CheatSave(string json, int saveNum)
		{
			File.WriteAllText(CheatPath(saveNum), json);
		}

		/// <summary>
		/// The record in the slot; null for an empty slot.
		/// </summary>
		public static string CheatLoad(int saveNum)
		{
			string path = CheatPath(saveNum);
			return File.Exists(path) ? File.ReadAllText(path) : null;
		}

		/// <summary>
		/// When the slot was saved; DateTime.MinValue for an empty slot.
		/// </summary>
		public static DateTime CheatSaveTime(int saveNum)
		{
			string path = CheatPath(saveNum);
			return File.Exists(path) ? File.GetLastWriteTime(path) : DateTime.MinValue;
		}
	}
}
