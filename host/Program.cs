// The host: runs the engine stand-in's player loop over the game, loads the boot scene and takes typed commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
	public static class Program
	{
		public static void Main()
		{
			EngineLoop.Start(typeof(Torrobex.Game.SceneBuilder).Assembly);
			SceneManager.LoadScene("Boot");
			string line;
			while((line = Console.ReadLine()) != null)
			{
				string[] parts = Split(line.Trim());
				if(parts.Length == 0) { continue; }
				Console.WriteLine("> " + line.Trim());
				if(parts[0] == "quit") { break; }
				try
				{
					Run(parts);
				}
				catch(Exception e)
				{
					Debug.LogException(e);
				}
			}
		}

		private static void Run(string[] parts)
		{
			switch(parts[0])
			{
				case "frames":
					int n = parts.Length > 1 ? int.Parse(parts[1]) : 1;
					EngineLoop.Frames(n);
					Console.WriteLine("advanced " + n + " frames, now frame " + Time.frameCount);
					break;
				case "send":
					if(parts.Length < 3) { Console.WriteLine("usage: send PATH METHOD [ARG]"); break; }
					GameObject target = Find(parts[1]);
					if(target == null) { break; }
					if(parts.Length > 3) { target.SendMessage(parts[2], Arg(parts[3])); }
					else { target.SendMessage(parts[2]); }
					Console.WriteLine("sent " + parts[2] + " to " + parts[1]);
					break;
				case "click":
					if(parts.Length < 2) { Console.WriteLine("usage: click PATH"); break; }
					GameObject go = Find(parts[1]);
					Button button = go == null ? null : go.GetComponent<Button>();
					if(go != null && button == null) { Console.WriteLine("no Button at " + parts[1]); }
					if(button == null) { break; }
					if(!button.interactable || !button.enabled) { Console.WriteLine("not interactable: " + parts[1]); break; }
					button.onClick.Invoke();
					Console.WriteLine("clicked " + parts[1]);
					break;
				case "pause":
				case "resume":
					EngineLoop.Pause(parts[0] == "pause");
					Console.WriteLine("OnApplicationPause(" + (parts[0] == "pause").ToString().ToLower() + ") sent");
					break;
				case "down":
				case "move":
					if(parts.Length < 3) { Console.WriteLine("usage: " + parts[0] + " X Y"); break; }
					Vector3 at = new Vector3(float.Parse(parts[1], CultureInfo.InvariantCulture), float.Parse(parts[2], CultureInfo.InvariantCulture), 0f);
					if(parts[0] == "down") { EngineLoop.TouchDown(at); }
					else { EngineLoop.TouchMove(at); }
					Console.WriteLine("pointer " + parts[0] + " at " + parts[1] + " " + parts[2]);
					break;
				case "up":
					EngineLoop.TouchUp();
					Console.WriteLine("pointer up");
					break;
				case "tree":
					if(parts.Length > 1)
					{
						GameObject root = Find(parts[1]);
						if(root != null) { Print(root.transform, ""); }
						break;
					}
					foreach(GameObject r in UnityEngine.Object.FindObjectsOfType<GameObject>())
					{
						if(r.transform.parent == null) { Print(r.transform, ""); }
					}
					break;
				default:
					Console.WriteLine("unknown command: " + parts[0] + " (frames N, send PATH METHOD [ARG], click PATH, down X Y, move X Y, up, pause, resume, tree [PATH], quit)");
					break;
			}
		}

		// At most four parts split on spaces, the last one the rest of the line; a part in quotes may hold spaces.
		private static string[] Split(string line)
		{
			List<string> parts = new List<string>();
			int i = 0;
			while(i < line.Length && parts.Count < 4)
			{
				if(line[i] == ' ') { i++; continue; }
				bool quoted = line[i] == '"';
				int start = quoted ? i + 1 : i;
				int end = quoted ? line.IndexOf('"', start) : (parts.Count == 3 ? line.Length : line.IndexOf(' ', start));
				if(end < 0) { end = line.Length; }
				parts.Add(line.Substring(start, end - start));
				i = quoted ? end + 1 : end;
			}
			return parts.ToArray();
		}

		private static GameObject Find(string path)
		{
			GameObject go = path.Contains("#") ? FindNth(path) : GameObject.Find(path);
			if(go == null) { Console.WriteLine("no active object at " + path); }
			return go;
		}

		// A path whose part ends in "#N" takes the Nth (from 1) active object of that name there.
		private static GameObject FindNth(string path)
		{
			List<Transform> level = new List<Transform>();
			foreach(GameObject r in UnityEngine.Object.FindObjectsOfType<GameObject>())
			{
				if(r.transform.parent == null) { level.Add(r.transform); }
			}
			Transform found = null;
			foreach(string part in path.Split('/'))
			{
				int hash = part.LastIndexOf('#');
				int n;
				string name = part;
				if(hash >= 0 && int.TryParse(part.Substring(hash + 1), out n)) { name = part.Substring(0, hash); }
				else { n = 1; }
				found = null;
				foreach(Transform t in level)
				{
					if(t.name == name && t.gameObject.activeInHierarchy && --n == 0) { found = t; break; }
				}
				if(found == null) { return null; }
				level.Clear();
				for(int i = 0; i < found.childCount; i++) { level.Add(found.GetChild(i)); }
			}
			return found.gameObject;
		}

		// A number is passed as int or float, anything else as text.
		private static object Arg(string text)
		{
			int i;
			float f;
			if(int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) { return i; }
			if(float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out f)) { return f; }
			return text;
		}

		// One line per object: name, active state, its Text's text and its Button.
		private static void Print(Transform t, string indent)
		{
			GameObject go = t.gameObject;
			string line = indent + go.name + (go.activeSelf ? "" : " (inactive)");
			Text text = go.GetComponent<Text>();
			if(text != null) { line += " Text \"" + text.text + "\""; }
			Button button = go.GetComponent<Button>();
			if(button != null) { line += button.interactable ? " [Button]" : " [Button, not interactable]"; }
			Console.WriteLine(line);
			for(int i = 0; i < t.childCount; i++) { Print(t.GetChild(i), indent + "  "); }
		}
	}
}
