// Stand-in for the Unity engine: UnityEvent and UnityAction.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	[Serializable]
	public class UnityEvent
	{
		private readonly List<UnityAction> listeners = new List<UnityAction>();

		public void AddListener(UnityAction call) { listeners.Add(call); }

		// Calls every listener, in the order they were added.
		public void Invoke()
		{
			foreach(UnityAction call in listeners.ToArray())
			{
				call();
			}
		}
	}
}
