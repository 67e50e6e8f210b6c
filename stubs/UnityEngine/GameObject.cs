// Stand-in for the Unity engine: GameObject, a named holder of components in the transform tree.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true;
		internal bool isTemplate;		// a loaded prefab: off the scene, no lifecycle
		internal bool keepOnLoad;
		private Transform tr;

		/// <summary>
		/// Setting a tag the project does not define is accepted here, unlike Unity, whose tag
		/// setter throws for a tag missing from the project's tag list.
		/// </summary>
		public string tag = "Untagged";
		public int layer;
		public bool isStatic;

		public GameObject(string name)
		{
			this.name = name;
			isTemplate = Engine.buildingTemplate;
			tr = new Transform();
			Engine.Attach(this, tr);
			if(!isTemplate) { Engine.sceneObjects.Add(this); }
		}

		public Transform transform { get { return tr; } }

		public GameObject gameObject { get { return this; } }

		public bool activeSelf { get { return active; } }

		public bool activeInHierarchy
		{
			get
			{
				if(isTemplate || destroyed) { return false; }
				for(Transform t = tr; t != null; t = t.parent) { if(!t.gameObject.active) { return false; } }
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if(value == active) { return; }
			if(!value)
			{
				bool was = activeInHierarchy;
				if(was) { Engine.Deactivate(this); }
				active = false;
			}
			else
			{
				active = true;
				if(activeInHierarchy) { Engine.Activate(this); }
			}
		}

		//____________________________________________________________________ Components

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type componentType)
		{
			if(componentType == typeof(Transform)) { return tr; }
			if(componentType == typeof(RectTransform))
			{
				if(!(tr is RectTransform)) { ReplaceTransform(new RectTransform()); }
				return tr;
			}
			foreach(RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				// Only the first type named by each RequireComponent is added here, while Unity
				// also adds the second and third types one attribute can name.
				if(GetComponent(req.m_Type0) == null) { AddComponent(req.m_Type0); }
			}
			Component c = (Component)Activator.CreateInstance(componentType, true);
			Engine.Attach(this, c);
			if(activeInHierarchy) { Engine.Activate(c); }
			return c;
		}

		// A RectTransform takes the place of the plain Transform, keeping its values and children.
		private void ReplaceTransform(RectTransform rt)
		{
			rt.CopyFrom(tr);
			components[components.IndexOf(tr)] = rt;
			rt.gameObject = this;
			tr = rt;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach(Component c in components)
			{
				if(type.IsInstanceOfType(c) && !c.destroyed) { return c; }
			}
			return null;
		}

		internal T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach(Component c in components)
			{
				if(c is T && !c.destroyed) { list.Add((T)(object)c); }
			}
			return list.ToArray();
		}

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

		internal T GetComponentInChildren<T>(bool includeInactive)
		{
			T[] all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			CollectInChildren(tr, includeInactive, list);
			return list.ToArray();
		}

		private static void CollectInChildren<T>(Transform t, bool includeInactive, List<T> list)
		{
			if(!includeInactive && !t.gameObject.active) { return; }
			list.AddRange(t.gameObject.GetComponents<T>());
			foreach(Transform child in t.children) { CollectInChildren(child, includeInactive, list); }
		}

		public T GetComponentInParent<T>()
		{
			for(Transform t = tr; t != null; t = t.parent)
			{
				if(!t.gameObject.activeInHierarchy && !isTemplate) { continue; }
				T c = t.gameObject.GetComponent<T>();
				if(c != null && !c.Equals(null)) { return c; }
			}
			return default(T);
		}

		//____________________________________________________________________ Messages

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }

		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }

		// Calls the method on every MonoBehaviour of this object that has it.
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			if(activeInHierarchy)
			{
				foreach(Component c in components.ToArray())
				{
					if(c is MonoBehaviour && !c.destroyed && Engine.CallMessage(c, methodName, value)) { received = true; }
				}
			}
			if(!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		//____________________________________________________________________ Find

		// An active object by name, or by path from a root ("Canvas/Panel/Button").
		public static GameObject Find(string name)
		{
			if(name.Contains("/"))
			{
				string path = name.TrimStart('/');
				int slash = path.IndexOf('/');
				string rootName = slash < 0 ? path : path.Substring(0, slash);
				foreach(GameObject go in Engine.SceneObjects())
				{
					if(go.transform.parent != null || go.name != rootName) { continue; }
					Transform t = slash < 0 ? go.transform : go.transform.Find(path.Substring(slash + 1));
					if(t != null && t.gameObject.activeInHierarchy) { return t.gameObject; }
				}
				return null;
			}
			foreach(GameObject go in Engine.SceneObjects())
			{
				if(go.name == name && go.activeInHierarchy) { return go; }
			}
			return null;
		}
	}
}
