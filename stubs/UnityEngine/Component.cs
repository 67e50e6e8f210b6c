// Stand-in for the Unity engine: Component, Behaviour and MonoBehaviour (components and scripts on a GameObject).
using System;
using System.Collections;

namespace UnityEngine
{
	/// <summary>
	/// Every Component member here passes on to its GameObject, go; a Behaviour tells Engine of a
	/// change to enabled only when the value differs, and MonoBehaviour's coroutine calls go to
	/// Engine.
	/// </summary>
	public class Component : Object
	{
		internal GameObject go;

		public GameObject gameObject { get { return go; } internal set { go = value; } }

		public Transform transform { get { return go.transform; } }

		public override string name { get { return go.name; } set { go.name = value; } }

		public string tag { get { return go.tag; } set { go.tag = value; } }

		public T GetComponent<T>() { return go.GetComponent<T>(); }

		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }

		public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }

		public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }

		public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }

		public void SendMessage(string methodName) { go.SendMessage(methodName); }

		public void SendMessage(string methodName, object value) { go.SendMessage(methodName, value); }

		public void SendMessage(string methodName, SendMessageOptions options) { go.SendMessage(methodName, options); }
	}

	public class Behaviour : Component
	{
		internal bool isEnabled = true;

		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if(value == isEnabled) { return; }
				isEnabled = value;
				Engine.EnabledChanged(this);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool onEnableCalled;
		internal bool started;

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }

		// By method name: the method is found on this script, as in the engine.
		public Coroutine StartCoroutine(string methodName) { return Engine.StartCoroutine(this, methodName); }

		public void StopCoroutine(Coroutine routine) { Engine.StopCoroutine(this, routine, null); }

		public void StopCoroutine(string methodName) { Engine.StopCoroutine(this, null, methodName); }
	}
}
