// Stand-in for the Unity engine: Animator; it keeps the parameters set on it and plays no clip.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AnimatorControllerParameterType
	{
		Float = 1,
		Int = 3,
		Bool = 4,
		Trigger = 9
	}

	public class AnimatorControllerParameter
	{
		public string name;
		public AnimatorControllerParameterType type;
	}

	public struct AnimatorStateInfo
	{
		private int m_FullPath;
		private int m_Name;
		private float m_NormalizedTime;

		public int fullPathHash { get { return m_FullPath; } }
		public int shortNameHash { get { return m_Name; } }
		public float normalizedTime { get { return m_NormalizedTime; } }
	}

	public class Avatar : Object
	{
	}

	public abstract class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash) {}
	}

	public class Animator : Behaviour
	{
		private static readonly Dictionary<int, string> hashNames = new Dictionary<int, string>();

		private readonly Dictionary<int, AnimatorControllerParameterType> types = new Dictionary<int, AnimatorControllerParameterType>();
		private readonly Dictionary<int, double> values = new Dictionary<int, double>();

		public Avatar avatar;
		public float speed = 1f;

		/// <summary>
		/// Always one layer here; Unity reports the number of layers in the assigned controller.
		/// </summary>
		public int layerCount { get { return 1; } }

		// The parameters set so far, in the order they were first set.
		public AnimatorControllerParameter[] parameters
		{
			get
			{
				var list = new List<AnimatorControllerParameter>();
				foreach(var pair in types)
				{
					list.Add(new AnimatorControllerParameter { name = hashNames[pair.Key], type = pair.Value });
				}
				return list.ToArray();
			}
		}

		// FNV-1a of the name; the name is kept so parameters can report it.
		public static int StringToHash(string name)
		{
			uint h = 2166136261;
			foreach(char c in name)
			{
				h = (h ^ c) * 16777619;
			}
			int hash = (int)h;
			lock(hashNames) { hashNames[hash] = name; }
			return hash;
		}

		/// <summary>
		/// Any id becomes a parameter of the given type when it is first set; Unity instead warns
		/// that the parameter does not exist in the controller.
		/// </summary>
		private void Set(int id, AnimatorControllerParameterType type, double value)
		{
			types[id] = type;
			values[id] = value;
		}

		private double Get(int id)
		{
			double v;
			return values.TryGetValue(id, out v) ? v : 0.0;
		}

		public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
		public void SetBool(int id, bool value) { Set(id, AnimatorControllerParameterType.Bool, value ? 1f : 0f); }
		public bool GetBool(string name) { return Get(StringToHash(name)) != 0.0; }
		public void SetFloat(string name, float value) { Set(StringToHash(name), AnimatorControllerParameterType.Float, value); }
		public float GetFloat(string name) { return (float)Get(StringToHash(name)); }
		public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }
		public void SetInteger(int id, int value) { Set(id, AnimatorControllerParameterType.Int, value); }
		public int GetInteger(string name) { return (int)Get(StringToHash(name)); }
		public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
		/// <summary>
		/// A trigger stays set until ResetTrigger or Rebind, because no transition here consumes it
		/// as Unity's transitions do.
		/// </summary>
		public void SetTrigger(int id) { Set(id, AnimatorControllerParameterType.Trigger, 1f); }
		public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }
		public void ResetTrigger(int id) { Set(id, AnimatorControllerParameterType.Trigger, 0f); }

		// No controller runs, so every layer reports the default state.
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return default(AnimatorStateInfo); }

		/// <summary>
		/// Plays nothing; Unity switches the layer to the given state.
		/// </summary>
		public void Play(int stateNameHash) {}
		public void Play(int stateNameHash, int layer, float normalizedTime) {}

		// Resets every parameter, as the engine does.
		public void Rebind()
		{
			types.Clear();
			values.Clear();
		}
	}
}
