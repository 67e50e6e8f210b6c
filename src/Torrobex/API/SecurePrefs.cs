using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Torrobex.Game;

namespace Torrobex.API {

	/// <summary>
	/// Profiles are JSON dictionaries, encrypted, written twice and kept in a memory cache. Files
	/// live at persistentDataPath/_sp_&lt;profile&gt;/0, with a copy in 1.
	/// </summary>
	public static class SecurePrefs
	{
		const string DEFAULT = "default";
		const string DIR_PREFIX = "_sp_";
		const string filePrimary = "0";
		const string fileBackup = "1";

		static Dictionary<string, object> localCache = new Dictionary<string, object>();
		static HashSet<string> dirtyProfiles = new HashSet<string>();
		public static bool isDebug = false;

		static string GetPath(string profileName) {
			var dir = DIR_PREFIX + profileName;
			return Path.Combine(Application.persistentDataPath, dir);
		}
		/// <summary>
		/// LoadFile at path
		/// </summary>
		/// <param name="path">Path.</param>
		static IDictionary LoadFile(string path) {
			byte[] result = null;

			try {
				if (isDebug) Log.Debug("Loading: " + path);
				using (BinaryReader r = new BinaryReader(File.Open(path, FileMode.Open))) {
					long length = r.BaseStream.Length;
					result = r.ReadBytes((int) length);
					r.Close();
				}

				string s = Crypto.Decrypt(result);
				if (string.IsNullOrEmpty(s)) throw new Exception("Decryption failed");
				if (isDebug) Log.Debug(s);
				return (IDictionary) Json.Deserialize(s);
			} 
			catch (Exception ex) {
				if (isDebug) Log.Warning("Exception caught: " + ex.Message);
			}

			return null;
		}

		/// <summary>
		/// Load Profile at Application.persistentDataPath
		/// Will attempt to load fileBackup if fileMain isn't readable
		/// </summary>
		/// <param name="profileName">Profile name.</param>
		private static IDictionary Load(string profileName) {
			if (string.IsNullOrEmpty(profileName)) profileName = DEFAULT;
			string path = GetPath(profileName);
			string fileMainPath = Path.Combine(path, filePrimary);
			IDictionary result = LoadFile(fileMainPath);
			// The backup is read only if the primary can't be. The result is null when both fail.
			if (result == null) { //if main file isn't readable, load backup
				string fileBackupPath = Path.Combine(path, fileBackup);
				result = LoadFile(fileBackupPath);
			}

			return result;
		}


		/// <summary>
		/// True if the profile has changes that have not been written to disk
		/// </summary>
		/// <param name="profileName">Profile name.</param>
		public static bool IsDirty(string profileName) {
			return dirtyProfiles.Contains(profileName);
		}
		/// <summary>
		/// Mark the profile as dirty
		/// </summary>
		/// <param name="profileName">Profile name.</param>
		private static void MarkAsDirty(string profileName) {
			dirtyProfiles.Add(profileName);
		}

		/// <summary>
		/// Returns a profile
		/// If a cached profile exists with the same file name, the cached profile is returned (assume this is the more completed version
		/// If there's a file and no cache, load it
		/// Otherwise, return a new profile
		/// </summary>
		/// <param name="profileName">Profile name.</param>
		public static IDictionary GetProfile(string profileName) {
			// Once a profile is cached, its file is never reread. A missing or unreadable profile
			// becomes a new empty dictionary, so this never returns null.
			if (!localCache.ContainsKey(profileName)) {
				IDictionary loadedData = Load(profileName);
				if (loadedData == null) {
					localCache[profileName] = new Dictionary<string, object>();
				} else {
					// Json.Deserialize must produce a Dictionary<string, object>; any other result
					// type throws here.
					localCache[profileName] = (Dictionary<string, object>) loadedData;
				}
			}
			return (IDictionary) localCache[profileName];
		}

		/// <summary>
		/// Sets a profile
		/// </summary>
		/// <param name="profileName">Profile name.</param>
		public static bool SetProfile(string profileName, IDictionary profile) {
			// Later casts require profile to be a Dictionary<string, object>.
			localCache[profileName] = profile;
			Log.Debug("SetProfile: " + profileName);
			return Save(profileName);
		}

		/// <summary>
		/// Update the local cache & calls Save
		/// </summary>
		/// <param name="profileName">Profile name.</param>
		/// <param name="key">Key.</param>
		/// <param name="value">Value.</param>
		public static void Set<T>(string profileName, string key, T value, bool commit = true) {
			Dictionary<string, object> profile = (Dictionary<string, object>) GetProfile(profileName);
			profile[key] = value;
			// With commit true the profile is written now and marked dirty only if the write
			// fails. With commit false it is only marked dirty.
			if (commit) {
				bool saveSuccess = Save(profileName);
				if (!saveSuccess) SecurePrefs.MarkAsDirty(profileName);
			} else {
				SecurePrefs.MarkAsDirty(profileName);
			}
		}
		/// <summary>
		/// Get the specified profile & key.
		/// </summary>
		/// <param name="profileName">Profile name.</param>
		/// <param name="key">Key.</param>
		public static T Get<T>(string profileName, string key) {
			Dictionary<string, object> profile = (Dictionary<string, object>) GetProfile(profileName);
			// A missing key gives default(T). A stored value of another type throws on the cast.
			if (!profile.ContainsKey(key)) return default(T);
			return (T)profile[key];
		}

		public static T Get<T>(string profileName, string key, T defaultValue) {
			T result = Get<T>(profileName, key);
			// A missing key or a stored null gives defaultValue.
			return result == null || !GetProfile(profileName).Contains(key) ? defaultValue : result;
		}

		/// <summary>
		/// Attempt to save profileName to its storage location
		/// Routes:
		/// - attempt to write to fileMain, then fileBackup
		/// </summary>
		/// <param name="profileName">Profile name.</param>
		public static bool Save(string profileName) {
			Dictionary<string, object> profile = (Dictionary<string, object>) GetProfile(profileName);
			if (profile == null) {
				return false;
			}

			string path = GetPath(profileName);
			if (!Directory.Exists(path)) Directory.CreateDirectory(path);
			string fileMainPath = Path.Combine(path, filePrimary);
			string fileBackupPath = Path.Combine(path, fileBackup);

			string json = Json.Serialize(profile);
			if (isDebug) Log.Debug(json);
			byte[] encrypted = Crypto.Encrypt(json);
			// Nothing is written when encryption fails.
			if (encrypted == null) return false;
			// The primary is written first, then the backup with the same bytes. If the primary
			// write is interrupted, the backup still holds the previous save for Load to fall back
			// on. File errors here are not caught.
			using (BinaryWriter w = new BinaryWriter(File.Open(fileMainPath, FileMode.Create))) {
				w.Write(encrypted);
				w.Close();
			}

			using (BinaryWriter w = new BinaryWriter(File.Open(fileBackupPath, FileMode.Create))) {
				w.Write(encrypted);
				w.Close();
			}

			if (isDebug) Log.Debug("Written to file: " + fileMainPath);

			dirtyProfiles.Remove(profileName);
			return true;
		}

		public static bool SaveAll() {
			bool result = true;
			var allProfiles = localCache.Keys;
			// &= still calls Save on every remaining profile after a failure.
			foreach (string key in allProfiles) result &= Save(key);
			return result;
		}
	}
}
