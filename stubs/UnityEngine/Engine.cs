// Stand-in for the Unity engine: the player loop (lifecycle calls by reflection, coroutines, deferred destroy, scene loading).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	// Drives the engine stand-in: the host and tests call these.
	public static class EngineLoop
	{
		// Calls every static [RuntimeInitializeOnLoadMethod] method of the given assemblies.
		public static void Start(params Assembly[] assemblies)
		{
			foreach(Assembly asm in assemblies)
			{
				Engine.assemblies.Add(asm);
				foreach(Type t in asm.GetTypes())
				{
					foreach(MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if(m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute), false)) { Engine.Invoke(m, null, null); }
					}
				}
			}
		}

		// One frame of 1/30 s: Start, FixedUpdate, Update, coroutines, LateUpdate, end of frame, destroys, scene load.
		public static void Frame() { Engine.Frame(); }

		public static void Frames(int n) { for(int i = 0; i < n; i++) { Engine.Frame(); } }

		public static void Pause(bool paused) { Engine.Broadcast("OnApplicationPause", paused); }

		// The pointer at a screen point (pixels, origin bottom left): pressed, moved while held, released; read from the next frame on.
		public static void TouchDown(Vector3 at) { Input.Press(at); }

		public static void TouchMove(Vector3 at) { Input.Move(at); }

		public static void TouchUp() { Input.Release(); }

		// A clean world: every object gone (without calls), no coroutines, loaded assets or scene handlers; time at zero.
		public static void Reset() { Engine.Reset(); }
	}

	internal static class Engine
	{
		/// <summary>
		/// Every frame advances time by exactly this amount; Unity uses the real time between
		/// frames, so its deltaTime varies.
		/// </summary>
		internal const float FrameTime = 1f / 30f;

		internal static bool buildingTemplate;
		internal static readonly List<GameObject> sceneObjects = new List<GameObject>();
		internal static readonly List<Assembly> assemblies = new List<Assembly>();
		private static readonly List<Coroutine> coroutines = new List<Coroutine>();
		private static readonly List<KeyValuePair<Object, float>> toDestroy = new List<KeyValuePair<Object, float>>();
		private static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		private static bool inFrame;
		private static bool inEndOfFrame;
		internal static string pendingScene;
		internal static AsyncOperation pendingLoad;

		//____________________________________________________________________ Loop

		internal static void Frame()
		{
			inFrame = true;
			Time.frameCount++;
			Time.unscaledNow += FrameTime;
			Time.delta = FrameTime * Time.timeScale;
			Time.now += Time.delta;

			RunStarts();
			while(Time.fixedNow + Time.fixedDeltaTime <= Time.now)
			{
				Time.fixedNow += Time.fixedDeltaTime;
				Time.inFixed = true;
				CallAll("FixedUpdate");
				MoveBodies();
				Time.inFixed = false;
			}
			CallAll("Update");
			MoveAgents();
			ResumeCoroutines(false);
			CallAll("LateUpdate");
			inEndOfFrame = true;
			ResumeCoroutines(true);
			inEndOfFrame = false;
			DestroyDue();
			if(pendingLoad != null) { pendingScene = pendingLoad.sceneName; }
			if(pendingScene != null)
			{
				string name = pendingScene;
				pendingScene = null;
				LoadScene(name);
			}
			inFrame = false;
		}

		private static void RunStarts()
		{
			bool any = true;
			while(any)
			{
				any = false;
				foreach(MonoBehaviour mb in Behaviours())
				{
					if(mb.started || !mb.onEnableCalled) { continue; }
					mb.started = true;
					any = true;
					IEnumerator routine = Call(mb, "Start") as IEnumerator;
					if(routine != null && !mb.destroyed) { StartCoroutine(mb, routine); }
				}
			}
		}

		// The physics step after the scripts' FixedUpdate: each active non-kinematic body falls under gravity and moves by its velocity.
		private static void MoveBodies()
		{
			foreach(GameObject go in sceneObjects.ToArray())
			{
				Rigidbody body = go.activeInHierarchy ? go.GetComponent<Rigidbody>() : null;
				if(body == null || body.isKinematic) { continue; }
				// Only gravity and the current velocity move a body here; there are no collisions,
				// no drag and no rotation as in Unity's physics.
				body.velocity += Physics.gravity * Time.fixedDeltaTime;
				go.transform.position += body.velocity * Time.fixedDeltaTime;
			}
		}

		// After the scripts' Update: each active nav agent walks toward its destination.
		private static void MoveAgents()
		{
			foreach(GameObject go in sceneObjects.ToArray())
			{
				AI.NavMeshAgent agent = go.activeInHierarchy ? go.GetComponent<AI.NavMeshAgent>() : null;
				if(agent != null) { agent.Walk(Time.deltaTime); }
			}
		}

		private static void CallAll(string method)
		{
			foreach(MonoBehaviour mb in Behaviours())
			{
				if(mb.started && mb.onEnableCalled && !mb.destroyed) { Call(mb, method); }
			}
		}

		internal static void Broadcast(string method, bool value)
		{
			foreach(MonoBehaviour mb in Behaviours())
			{
				if(mb.onEnableCalled && !mb.destroyed) { CallMessage(mb, method, value); }
			}
		}

		private static List<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach(GameObject go in sceneObjects.ToArray())
			{
				foreach(Component c in go.components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if(mb != null) { list.Add(mb); }
				}
			}
			return list;
		}

		internal static GameObject[] SceneObjects() { return sceneObjects.ToArray(); }

		internal static void Reset()
		{
			foreach(GameObject go in sceneObjects)
			{
				go.destroyed = true;
				foreach(Component c in go.components) { c.destroyed = true; }
			}
			sceneObjects.Clear();
			coroutines.Clear();
			toDestroy.Clear();
			pendingScene = null;
			pendingLoad = null;
			inFrame = false;
			Time.Reset();
			Resources.Reset();
			PlayerPrefs.values = null;
			Input.Reset();
			SceneManager.Reset();
		}

		//____________________________________________________________________ Calls by reflection

		// The method the engine would call: any visibility, declared on the script or a base class.
		private static MethodInfo Find(Type type, string name, bool withArg)
		{
			string key = type.FullName + ":" + name + ":" + withArg;
			MethodInfo found;
			if(methods.TryGetValue(key, out found)) { return found; }
			for(Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
			{
				foreach(MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					int n = m.GetParameters().Length;
					if(m.Name == name && (n == 0 || (withArg && n == 1)) && !m.ContainsGenericParameters) { found = m; break; }
				}
				if(found != null) { break; }
			}
			methods[key] = found;
			return found;
		}

		internal static object Call(Object target, string name)
		{
			MethodInfo m = Find(target.GetType(), name, false);
			return m == null ? null : Invoke(m, target, null);
		}

		// A message with an optional argument; false when the target has no such method.
		internal static bool CallMessage(Object target, string name, object value)
		{
			MethodInfo m = Find(target.GetType(), name, value != null);
			if(m == null) { return false; }
			if(m.GetParameters().Length == 0) { Invoke(m, target, null); }
			else { Invoke(m, target, new object[] { value }); }
			return true;
		}

		// An exception in a script is logged and the loop goes on, as in the engine.
		internal static object Invoke(MethodInfo m, object target, object[] args)
		{
			try
			{
				return m.Invoke(target, args);
			}
			catch(TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			catch(ArgumentException e)
			{
				Debug.LogException(e);
			}
			return null;
		}

		//____________________________________________________________________ Lifecycle

		internal static void Attach(GameObject go, Component c)
		{
			c.go = go;
			go.components.Add(c);
		}

		// The object became active in the hierarchy: Awake and OnEnable down its active subtree.
		internal static void Activate(GameObject go)
		{
			foreach(Component c in go.components.ToArray()) { Activate(c); }
			foreach(Transform child in go.transform.children.ToArray())
			{
				if(child.gameObject.active) { Activate(child.gameObject); }
			}
		}

		internal static void Activate(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if(mb == null || mb.destroyed || !mb.go.activeInHierarchy) { return; }
			if(!mb.awoken)
			{
				mb.awoken = true;
				Call(mb, "Awake");
			}
			if(mb.isEnabled && !mb.onEnableCalled && !mb.destroyed && mb.go.activeInHierarchy)
			{
				mb.onEnableCalled = true;
				Call(mb, "OnEnable");
			}
		}

		// The object left the active hierarchy: OnDisable down its subtree, coroutines stop.
		internal static void Deactivate(GameObject go)
		{
			foreach(Component c in go.components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if(mb == null) { continue; }
				StopCoroutine(mb, null, null);
				if(mb.onEnableCalled)
				{
					mb.onEnableCalled = false;
					Call(mb, "OnDisable");
				}
			}
			foreach(Transform child in go.transform.children.ToArray()) { Deactivate(child.gameObject); }
		}

		internal static void EnabledChanged(Behaviour b)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if(mb == null || mb.go == null) { return; }
			if(b.isEnabled) { Activate(mb); }
			else if(mb.onEnableCalled)
			{
				mb.onEnableCalled = false;
				Call(mb, "OnDisable");
			}
		}

		internal static void ParentChanged(GameObject go, bool wasActive)
		{
			bool now = go.activeInHierarchy;
			if(now && !wasActive) { Activate(go); }
			else if(wasActive && !now) { Deactivate(go); }
		}

		//____________________________________________________________________ Destroy

		internal static void Destroy(Object obj, float t)
		{
			if(obj == null) { return; }
			toDestroy.Add(new KeyValuePair<Object, float>(obj, Time.now + t));
		}

		private static void DestroyDue()
		{
			foreach(KeyValuePair<Object, float> entry in toDestroy.ToArray())
			{
				if(entry.Value > Time.now) { continue; }
				toDestroy.Remove(entry);
				DestroyNow(entry.Key);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if(obj == null) { return; }
			GameObject go = obj as GameObject;
			if(go != null)
			{
				Deactivate(go);
				DestroyTree(go);
				if(go.transform.parent != null) { go.transform.parent.children.Remove(go.transform); }
				return;
			}
			Component c = obj as Component;
			// A Transform is skipped without a message; Unity logs an error saying that a
			// Transform can't be destroyed.
			if(c is Transform) { return; }
			if(c != null)
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if(mb != null)
				{
					StopCoroutine(mb, null, null);
					if(mb.onEnableCalled) { mb.onEnableCalled = false; Call(mb, "OnDisable"); }
					if(mb.awoken) { Call(mb, "OnDestroy"); }
				}
				c.go.components.Remove(c);
			}
			obj.destroyed = true;
		}

		private static void DestroyTree(GameObject go)
		{
			foreach(Component c in go.components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if(mb != null && mb.awoken) { Call(mb, "OnDestroy"); }
				c.destroyed = true;
			}
			foreach(Transform child in go.transform.children.ToArray()) { DestroyTree(child.gameObject); }
			go.destroyed = true;
			sceneObjects.Remove(go);
		}

		internal static void KeepOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if(go == null && target is Component) { go = ((Component)target).gameObject; }
			if(go != null) { go.keepOnLoad = true; }
		}

		//____________________________________________________________________ Scenes

		// The first load (the boot scene, from the host) happens at once, later ones at the end of the frame.
		internal static void RequestScene(string name)
		{
			if(SceneManager.active.name == "" && !inFrame) { LoadScene(name); }
			else { pendingScene = name; }
		}

		/// <summary>
		/// The load finishes at the end of the current frame and then isDone turns true; Unity
		/// loads the scene in the background over later frames.
		/// </summary>
		internal static AsyncOperation RequestSceneAsync(string name)
		{
			pendingLoad = new AsyncOperation();
			pendingLoad.sceneName = name;
			return pendingLoad;
		}

		private static void LoadScene(string name)
		{
			foreach(GameObject go in sceneObjects.ToArray())
			{
				if(go.transform.parent == null && !go.keepOnLoad && !go.destroyed) { DestroyNow(go); }
			}
			if(pendingLoad != null && pendingLoad.sceneName == name)
			{
				pendingLoad.done = true;
				pendingLoad = null;
			}
			SceneManager.Loaded(name);
		}

		//____________________________________________________________________ Coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if(routine == null) { throw new NullReferenceException("routine is null"); }
			if(!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine();
			co.owner = owner;
			co.stack.Push(routine);
			coroutines.Add(co);
			Step(co);
			return co;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, string methodName)
		{
			MethodInfo m = Find(owner.GetType(), methodName, false);
			IEnumerator routine = m == null ? null : Invoke(m, owner, null) as IEnumerator;
			if(routine == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			Coroutine co = StartCoroutine(owner, routine);
			if(co != null) { co.methodName = methodName; }
			return co;
		}

		// One coroutine, those started by a method name, or all of the owner's.
		internal static void StopCoroutine(MonoBehaviour owner, Coroutine routine, string methodName)
		{
			foreach(Coroutine co in coroutines.ToArray())
			{
				if(co.owner != owner) { continue; }
				if(routine != null && co != routine) { continue; }
				if(methodName != null && co.methodName != methodName) { continue; }
				co.done = true;
				coroutines.Remove(co);
			}
		}

		private static void ResumeCoroutines(bool endOfFrame)
		{
			foreach(Coroutine co in coroutines.ToArray())
			{
				if(co.done) { continue; }
				if(co.owner.destroyed) { co.done = true; coroutines.Remove(co); continue; }
				if(Ready(co, endOfFrame)) { Step(co); }
			}
		}

		private static bool Ready(Coroutine co, bool endOfFrame)
		{
			object wait = co.wait;
			if(wait is WaitForEndOfFrame) { return endOfFrame && (Time.frameCount > co.waitFrame || !co.waitAtEnd); }
			if(endOfFrame || Time.frameCount <= co.waitFrame) { return false; }
			if(wait is WaitForSeconds) { return Time.now >= co.resumeTime; }
			if(wait is Coroutine) { return ((Coroutine)wait).done; }
			if(wait is AsyncOperation) { return ((AsyncOperation)wait).isDone; }
			return true;
		}

		// Runs the coroutine to its next yield; a nested IEnumerator runs inside it.
		private static void Step(Coroutine co)
		{
			while(!co.done)
			{
				IEnumerator top = co.stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch(Exception e)
				{
					Debug.LogException(e);
					moved = false;
					co.stack.Clear();
				}
				if(co.done) { return; }
				if(!moved)
				{
					if(co.stack.Count > 0) { co.stack.Pop(); }
					if(co.stack.Count == 0)
					{
						co.done = true;
						coroutines.Remove(co);
						return;
					}
					continue;
				}
				object current = top.Current;
				if(current is IEnumerator)
				{
					co.stack.Push((IEnumerator)current);
					continue;
				}
				co.wait = current;
				co.waitFrame = Time.frameCount;
				co.waitAtEnd = inEndOfFrame;
				if(current is WaitForSeconds) { co.resumeTime = Time.now + ((WaitForSeconds)current).seconds; }
				return;
			}
		}

		//____________________________________________________________________ Instantiate

		internal static Object Clone(Object original, Transform parent)
		{
			if(original == null) { throw new ArgumentException("The Object you want to instantiate is null."); }
			GameObject go = original as GameObject;
			Component comp = original as Component;
			if(go == null && comp == null)
			{
				Object copy = (Object)Serialization.Create(original.GetType());
				Serialization.CopyFields(original, copy, new Dictionary<Object, Object>());
				copy.name = original.name + "(Clone)";
				return copy;
			}
			GameObject src = go ?? comp.gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			buildingTemplate = true;
			GameObject clone;
			try
			{
				clone = CloneTree(src, map);
			}
			finally
			{
				buildingTemplate = false;
			}
			foreach(KeyValuePair<Object, Object> pair in map)
			{
				if(pair.Key is Component) { Serialization.CopyFields(pair.Key, pair.Value, map); }
			}
			foreach(KeyValuePair<Object, Object> pair in map)
			{
				GameObject g = pair.Value as GameObject;
				if(g != null) { g.isTemplate = false; sceneObjects.Add(g); }
			}
			clone.name = src.name + "(Clone)";
			if(parent == null)
			{
				clone.transform.localPosition = src.transform.position;
				clone.transform.localRotation = src.transform.rotation;
			}
			else
			{
				clone.transform.SetParent(parent, false);
			}
			if(clone.activeInHierarchy) { Activate(clone); }
			return go != null ? clone : map[comp];
		}

		private static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			GameObject clone = new GameObject(src.name);
			map[src] = clone;
			clone.active = src.active;
			clone.tag = src.tag;
			clone.layer = src.layer;
			foreach(Component c in src.components)
			{
				Component copy;
				if(c is Transform) { copy = clone.AddComponent(c.GetType()); }
				else
				{
					copy = (Component)Activator.CreateInstance(c.GetType(), true);
					Attach(clone, copy);
				}
				Behaviour b = c as Behaviour;
				if(b != null) { ((Behaviour)copy).isEnabled = b.isEnabled; }
				map[c] = copy;
			}
			foreach(Transform child in src.transform.children)
			{
				GameObject childClone = CloneTree(child.gameObject, map);
				childClone.transform.SetParent(clone.transform, false);
			}
			return clone;
		}
	}
}
