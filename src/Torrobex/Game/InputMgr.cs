using UnityEngine;
using UnityEngine.EventSystems;

namespace Torrobex.Game
{
	/// <summary>
	/// The pointer as the game reads it: mouse buttons, or the touch that the engine reports as the
	/// first button, and whether the pointer is over a screen element.
	/// </summary>
	public static class InputMgr
	{
		public static Vector3 mousePosition
		{
			get { return Input.mousePosition; }
		}

		public static bool GetMouseButton(int button)
		{
			return Input.GetMouseButton(button);
		}

		public static bool GetMouseButtonDown(int button)
		{
			return Input.GetMouseButtonDown(button);
		}

		public static bool GetMouseButtonUp(int button)
		{
			return Input.GetMouseButtonUp(button);
		}

		public static bool IsPointerOverGameObject
		{
			get { return EventSystem.current != null && EventSystem.current.IsPointerOverGameObject(); }
		}
	}
}
