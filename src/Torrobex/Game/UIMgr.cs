using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Torrobex.Game
{
	/// <summary>
	/// Opens and closes the screens by name. A screen is an instance of the view that UIListConfig
	/// names for it, made as a root object named like the screen, with its Canvas on that root.
	/// The open screens form a stack: a screen opened with hideOthers hides the screens under it
	/// until it closes. Closing sends OnUIClosing while the screen is still open, then OnUIClose
	/// once it no longer counts as open, and destroys it.
	/// </summary>
	public static class UIMgr
	{
		class OpenUI
		{
			public string name;
			public GameObject root;
			public Canvas canvas;
			public bool hideOthers;
		}

		static readonly List<OpenUI> openUIs = new List<OpenUI>();

		//_____________________________________________________________________________________________
		/// <summary>
		/// Makes a new instance of the screen on top of the others and returns its Canvas; null when
		/// the screen has no view.
		/// </summary>
		public static Canvas Open(string uiName, bool hideOthers = true)
		{
			UIListConfig config = UIListConfig.Instance;
			GameObject view = config != null ? config.GetView(uiName) : null;
			if (view == null)
			{
				Debug.LogWarning("UIMgr: no view for " + uiName);
				return null;
			}

			GameObject root = Object.Instantiate(view);
			root.name = uiName;

			PruneDestroyed();
			openUIs.Add(new OpenUI() { name = uiName, root = root, canvas = root.GetComponent<Canvas>(), hideOthers = hideOthers });
			UpdateVisibility();

			return openUIs[openUIs.Count - 1].canvas;
		}

		/// <summary>
		/// Closes the topmost open screen of that name; nothing happens when none is open.
		/// </summary>
		public static void Close(string uiName)
		{
			PruneDestroyed();
			OpenUI ui = openUIs.FindLast(x => x.name == uiName);
			if (ui == null)
				return;

			ui.root.SendMessage("OnUIClosing", SendMessageOptions.DontRequireReceiver);
			openUIs.Remove(ui);
			UpdateVisibility();
			ui.root.SendMessage("OnUIClose", SendMessageOptions.DontRequireReceiver);
			Object.Destroy(ui.root);
		}

		public static bool IsOpen(string uiName)
		{
			PruneDestroyed();
			return openUIs.Exists(x => x.name == uiName);
		}

		public static void CloseAll()
		{
			CloseAll(null);
		}

		/// <summary>
		/// Closes every open screen, the top one first, except those named in except.
		/// </summary>
		public static void CloseAll(string[] except)
		{
			PruneDestroyed();
			List<string> exceptList = except != null ? new List<string>(except) : new List<string>();
			for (int i = openUIs.Count - 1; i >= 0; i--)
			{
				if (i >= openUIs.Count)
					continue;

				string uiName = openUIs[i].name;
				if (!exceptList.Contains(uiName))
					Close(uiName);
			}
		}

		/// <summary>
		/// Lets the open screens take input, or not, through their CanvasGroup.
		/// </summary>
		public static void EnableAll(bool enable)
		{
			PruneDestroyed();
			foreach (OpenUI ui in openUIs)
			{
				CanvasGroup group = ui.root.GetComponent<CanvasGroup>();
				if (group != null)
					group.interactable = enable;
			}
		}

		public static int GetActiveUICount()
		{
			PruneDestroyed();
			return openUIs.Count;
		}

		/// <summary>
		/// The name of the top screen, where the player is; null when no screen is open.
		/// </summary>
		public static string GetTopLocation()
		{
			PruneDestroyed();
			return openUIs.Count > 0 ? openUIs[openUIs.Count - 1].name : null;
		}

		/// <summary>
		/// Waits while the named screen, just opened by the caller, is open.
		/// </summary>
		public static IEnumerator OpenAndWaitCR(string uiName)
		{
			while (IsOpen(uiName))
			{
				yield return null;
			}
		}

		//_____________________________________________________________________________________________
		/// <summary>
		/// Screens destroyed from outside (a scene load, or a screen destroying itself) no longer
		/// count as open.
		/// </summary>
		static void PruneDestroyed()
		{
			if (openUIs.RemoveAll(x => x.root == null) > 0)
				UpdateVisibility();
		}

		/// <summary>
		/// From the top down, screens show until the first one opened with hideOthers; those under
		/// it are hidden.
		/// </summary>
		static void UpdateVisibility()
		{
			bool visible = true;
			for (int i = openUIs.Count - 1; i >= 0; i--)
			{
				OpenUI ui = openUIs[i];
				if (ui.canvas != null)
					ui.canvas.enabled = visible;
				if (ui.hideOthers)
					visible = false;
			}
		}
	}
}
