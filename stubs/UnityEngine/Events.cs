// Stand-in for the Unity engine: UnityEvent (persistent calls from the prefab, then runtime listeners) and UnityAction.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	// A call set in the prefab: a method of a component of the target object, with at most one argument.
	[Serializable]
	internal class PersistentCall
	{
		public GameObject target;
		public string type;
		public string method;
		public string argument;

		internal void Invoke()
		{
			if(target == null) { return; }
			foreach(Component c in target.GetComponents<Component>())
			{
				if(c.GetType().Name != type && c.GetType().FullName != type) { continue; }
				foreach(MethodInfo m in c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					ParameterInfo[] ps = m.GetParameters();
					if(m.Name != method || ps.Length != (string.IsNullOrEmpty(argument) ? 0 : 1)) { continue; }
					object[] args = ps.Length == 0 ? null : new object[] { Convert.ChangeType(argument, ps[0].ParameterType, CultureInfo.InvariantCulture) };
					m.Invoke(c, args);
					return;
				}
			}
			Debug.LogError("Persistent call " + type + "." + method + " not found on " + target.name);
		}
	}

	[Serializable]
	public class UnityEvent
	{
		[SerializeField] private List<PersistentCall> calls = new List<PersistentCall>();
		private readonly List<UnityAction> listeners = new List<UnityAction>();

		public void AddListener(UnityAction call) { listeners.Add(call); }

		// Calls the prefab's persistent calls, then every listener in the order they were added.
		public void Invoke()
		{
			foreach(PersistentCall call in calls.ToArray())
			{
				call.Invoke();
			}
			foreach(UnityAction call in listeners.ToArray())
			{
				call();
			}
		}
	}
}
