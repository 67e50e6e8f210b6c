// Stand-in for the Unity engine: Object, the base of every engine object (name, Instantiate, Destroy, finding).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		private static int nextId;
		private static readonly Dictionary<int, WeakReference<Object>> live = new Dictionary<int, WeakReference<Object>>();

		private string objectName = "";
		private readonly int instanceId = ++nextId;
		internal bool destroyed;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		public Object() { live[instanceId] = new WeakReference<Object>(this); }

		public int GetInstanceID() { return instanceId; }

		// The live object with this id (as a JsonUtility text names it), or null.
		internal static Object FindById(int id)
		{
			WeakReference<Object> found;
			Object o;
			return live.TryGetValue(id, out found) && found.TryGetTarget(out o) ? o : null;
		}

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		// A destroyed object compares equal to null, as in the engine.
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = (object)a == null || a.destroyed;
			bool bNull = (object)b == null || b.destroyed;
			if(aNull || bNull) { return aNull && bNull; }
			return (object)a == (object)b;
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return o != null; }

		public override bool Equals(object other) { return other is Object && this == (Object)other; }

		public override int GetHashCode() { return instanceId; }

		//____________________________________________________________________ Instantiate

		public static Object Instantiate(Object original) { return Engine.Clone(original, null); }

		public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Clone(original, null); }

		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Engine.Clone(original, parent); }

		//____________________________________________________________________ Destroy

		// Destroyed at the end of the frame (or after t seconds of scaled time).
		public static void Destroy(Object obj) { Engine.Destroy(obj, 0f); }

		public static void Destroy(Object obj, float t) { Engine.Destroy(obj, t); }

		public static void DontDestroyOnLoad(Object target) { Engine.KeepOnLoad(target); }

		//____________________________________________________________________ Find

		public static T FindObjectOfType<T>() where T : Object
		{
			T[] all = FindObjectsOfType<T>();
			return all.Length > 0 ? all[0] : null;
		}

		// Active objects of the scene only, as in the engine.
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> found = new List<T>();
			foreach(GameObject go in Engine.SceneObjects())
			{
				if(!go.activeInHierarchy) { continue; }
				if(typeof(T) == typeof(GameObject)) { found.Add(go as T); continue; }
				foreach(Component c in go.components)
				{
					T t = c as T;
					if(t != null && !c.destroyed) { found.Add(t); }
				}
			}
			return found.ToArray();
		}
	}
}
