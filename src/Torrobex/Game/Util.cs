using System;
using UnityEngine;

namespace Torrobex.Game
{
	/// <summary>
	/// Small helpers over the object tree, and time formatting.
	/// </summary>
	public static class Util
	{
		/// <summary>
		/// Destroys the children made by Instantiate (named "...(Clone)"), leaving the templates
		/// that sit beside them.
		/// </summary>
		public static void DestroyAllChildrenClones(GameObject root)
		{
			Transform tr = root.transform;
			for (int i = tr.childCount - 1; i >= 0; i--)
			{
				GameObject child = tr.GetChild(i).gameObject;
				if (child.name.EndsWith("(Clone)"))
					UnityEngine.Object.Destroy(child);
			}
		}

		/// <summary>
		/// The first object named name under root at any depth, root itself included; null if none.
		/// </summary>
		public static GameObject Find(GameObject root, string name)
		{
			if (root == null)
				return null;
			if (root.name == name)
				return root;

			Transform tr = root.transform;
			for (int i = 0; i < tr.childCount; i++)
			{
				GameObject found = Find(tr.GetChild(i).gameObject, name);
				if (found != null)
					return found;
			}
			return null;
		}

		/// <summary>
		/// The active scene object at the given path, such as "Canvas/Panel/Button"; null if none.
		/// </summary>
		public static GameObject FindSceneObject(string path)
		{
			return GameObject.Find(path);
		}

		/// <summary>
		/// Hours, minutes and seconds, e.g. "01:05:09"; the hours count on past a day, e.g. "26:00:00".
		/// </summary>
		public static string FormatTime(TimeSpan time)
		{
			if (time < TimeSpan.Zero)
				time = TimeSpan.Zero;
			return string.Format("{0:00}:{1:00}:{2:00}", (int)time.TotalHours, time.Minutes, time.Seconds);
		}

		/// <summary>
		/// A desktop build opens in a portrait window the shape of a phone; other builds keep the
		/// screen as it is.
		/// </summary>
		public static void InitStandaloneRes()
		{
#if UNITY_STANDALONE
			Screen.SetResolution(540, 960, false);
#endif
		}

		public static void SetLayerRecursively(GameObject go, int layer)
		{
			go.layer = layer;
			Transform tr = go.transform;
			for (int i = 0; i < tr.childCount; i++)
			{
				SetLayerRecursively(tr.GetChild(i).gameObject, layer);
			}
		}

		public static void SetStaticRecursively(GameObject go, bool isStatic)
		{
			go.isStatic = isStatic;
			Transform tr = go.transform;
			for (int i = 0; i < tr.childCount; i++)
			{
				SetStaticRecursively(tr.GetChild(i).gameObject, isStatic);
			}
		}
	}
}
