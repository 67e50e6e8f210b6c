// Stand-in for the Unity engine: Resources.Load, reading Assets/Resources/<path>.json (assets, prefabs) or making blank placeholders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	public static class Resources
	{
		private static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
		private static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
		private static string root;

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		// A ScriptableObject or a prefab from its JSON (null when absent); a component of a prefab;
		// any other asset (Sprite, AudioClip...) a blank placeholder named after its path.
		public static Object Load(string path, Type systemTypeInstance)
		{
			Type type = systemTypeInstance;
			Object asset;
			if(!cache.TryGetValue(path, out asset) || asset == null)
			{
				asset = null;
				string file = File(path);
				if(typeof(ScriptableObject).IsAssignableFrom(type))
				{
					if(file != null) { asset = LoadAsset(path, file, type); }
				}
				else if(type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
				{
					if(file != null) { asset = LoadPrefab(path, file); }
				}
				else
				{
					// Unity gives null for a path with no asset, but here any type other than a
					// ScriptableObject, GameObject or component is created whether a file exists
					// or not, so such a load does not give null.
					asset = (Object)Activator.CreateInstance(type, true);
					asset.name = Path.GetFileName(path);
					cache[path] = asset;
				}
			}
			if(asset == null || type.IsInstanceOfType(asset)) { return asset; }
			GameObject go = asset as GameObject;
			return go != null && typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : null;
		}

		//____________________________________________________________________ Files

		// The folder holding Assets/Resources: up from the working folder, then from the program's folder.
		private static string File(string path)
		{
			if(root == null)
			{
				root = FindRoot(Directory.GetCurrentDirectory()) ?? FindRoot(AppContext.BaseDirectory) ?? "";
			}
			string file = Path.Combine(root, "Assets", "Resources", path + ".json");
			return System.IO.File.Exists(file) ? file : null;
		}

		private static string FindRoot(string dir)
		{
			for(DirectoryInfo d = new DirectoryInfo(dir); d != null; d = d.Parent)
			{
				if(Directory.Exists(Path.Combine(d.FullName, "Assets", "Resources"))) { return d.FullName; }
			}
			return null;
		}

		internal static void Reset()
		{
			cache.Clear();
			root = null;
		}

		//____________________________________________________________________ Assets

		private static Object LoadAsset(string path, string file, Type type)
		{
			ScriptableObject so = ScriptableObject.Create(type);
			so.name = Path.GetFileName(path);
			cache[path] = so;
			using(JsonDocument doc = JsonDocument.Parse(System.IO.File.ReadAllText(file)))
			{
				Serialization.ReadObject(so, doc.RootElement, LoadRef);
			}
			Serialization.FillNulls(so, 0);
			ScriptableObject.Enable(so);
			return so;
		}

		// A string given for an object field names another asset by its Resources path.
		private static Object LoadRef(string text, Type type)
		{
			return string.IsNullOrEmpty(text) ? null : Load(text, type);
		}

		//____________________________________________________________________ Prefabs

		// { "name", "active", "tag", "components": [ { "type", "fields" } ], "children": [ ... ] }, built off the scene.
		private static Object LoadPrefab(string path, string file)
		{
			using(JsonDocument doc = JsonDocument.Parse(System.IO.File.ReadAllText(file)))
			{
				List<KeyValuePair<Component, JsonElement>> fields = new List<KeyValuePair<Component, JsonElement>>();
				GameObject prefab;
				Engine.buildingTemplate = true;
				try
				{
					prefab = Build(doc.RootElement, Path.GetFileName(path), fields);
				}
				finally
				{
					Engine.buildingTemplate = false;
				}
				cache[path] = prefab;
				Serialization.RefResolver refs = delegate(string text, Type type)
				{
					if(!text.StartsWith("#")) { return LoadRef(text, type); }
					Transform t = text.Length == 1 ? prefab.transform : prefab.transform.Find(text.Substring(1));
					if(t == null) { return null; }
					if(type == typeof(GameObject)) { return t.gameObject; }
					return t.gameObject.GetComponent(type);
				};
				foreach(KeyValuePair<Component, JsonElement> entry in fields)
				{
					Serialization.ReadObject(entry.Key, entry.Value, refs);
					Serialization.FillNulls(entry.Key, 0);
				}
				return prefab;
			}
		}

		private static GameObject Build(JsonElement json, string defaultName, List<KeyValuePair<Component, JsonElement>> fields)
		{
			JsonElement value;
			GameObject go = new GameObject(json.TryGetProperty("name", out value) ? value.GetString() : defaultName);
			if(json.TryGetProperty("active", out value)) { go.active = value.GetBoolean(); }
			if(json.TryGetProperty("tag", out value)) { go.tag = value.GetString(); }
			List<Component> used = new List<Component>();
			if(json.TryGetProperty("components", out value))
			{
				foreach(JsonElement entry in value.EnumerateArray())
				{
					Type type = FindType(entry.GetProperty("type").GetString());
					// One that [RequireComponent] already added is used, not added twice.
					Component c = null;
					foreach(Component existing in go.components)
					{
						if(existing.GetType() == type && !used.Contains(existing)) { c = existing; break; }
					}
					if(c == null) { c = go.AddComponent(type); }
					used.Add(c);
					JsonElement f;
					if(entry.TryGetProperty("fields", out f)) { fields.Add(new KeyValuePair<Component, JsonElement>(c, f)); }
				}
			}
			if(json.TryGetProperty("children", out value))
			{
				foreach(JsonElement child in value.EnumerateArray())
				{
					Build(child, "GameObject", fields).transform.SetParent(go.transform, false);
				}
			}
			return go;
		}

		// A component type by full or short name, across the loaded assemblies.
		private static Type FindType(string name)
		{
			Type found;
			if(types.TryGetValue(name, out found)) { return found; }
			List<Assembly> all = new List<Assembly>(Engine.assemblies);
			all.AddRange(AppDomain.CurrentDomain.GetAssemblies());
			foreach(Assembly asm in all)
			{
				Type[] list;
				try { list = asm.GetTypes(); }
				catch(ReflectionTypeLoadException e) { list = e.Types; }
				foreach(Type t in list)
				{
					if(t == null || !typeof(Component).IsAssignableFrom(t)) { continue; }
					if(t.FullName == name) { found = t; break; }
					if(t.Name == name && found == null) { found = t; }
				}
				if(found != null && found.FullName == name) { break; }
			}
			if(found == null) { throw new ArgumentException("Prefab component type not found: " + name); }
			types[name] = found;
			return found;
		}
	}
}
