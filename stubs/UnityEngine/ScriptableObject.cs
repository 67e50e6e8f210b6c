// Stand-in for the Unity engine: ScriptableObject, a data asset object.
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

		// Awake and OnEnable are called when the object is made, as in the engine.
		internal static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject so = Create(type);
			Enable(so);
			return so;
		}

		internal static ScriptableObject Create(Type type)
		{
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.name = "";
			return so;
		}

		internal static void Enable(ScriptableObject so)
		{
			Engine.Call(so, "Awake");
			Engine.Call(so, "OnEnable");
		}
	}
}
