// Stand-in for the Unity engine: PlayerPrefs, kept in a file under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>
	/// Keeps only int preferences, loaded on first use; Unity's PlayerPrefs also stores floats and
	/// strings.
	/// </summary>
	public static class PlayerPrefs
	{
		internal static Dictionary<string, int> values;

		private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		public static int GetInt(string key, int defaultValue)
		{
			int value;
			return Values().TryGetValue(key, out value) ? value : defaultValue;
		}

		// Written to the file at once.
		public static void SetInt(string key, int value)
		{
			Values()[key] = value;
			File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
		}

		private static Dictionary<string, int> Values()
		{
			if(values == null)
			{
				values = File.Exists(FilePath)
					? JsonSerializer.Deserialize<Dictionary<string, int>>(File.ReadAllText(FilePath))
					: new Dictionary<string, int>();
			}
			return values;
		}
	}
}
