// Stand-in for NodeCanvas and ParadoxNotion: tasks run on an agent, the blackboard, graph and FSM owner, the design attributes.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NodeCanvas.Framework
{
	/// <summary>
	/// A unit of work done on an agent, the component it is run on.
	/// </summary>
	public abstract class Task
	{
		private Component taskAgent;

		public Component agent
		{
			get { return taskAgent; }
			internal set { taskAgent = value; }
		}

		protected virtual string info
		{
			get { return GetType().Name; }
		}
	}

	public abstract class ActionTask : Task
	{
		private bool running;

		internal virtual Type agentType
		{
			get { return typeof(Component); }
		}

		/// <summary>
		/// Called once a frame while the action runs: the first call starts it on the agent with
		/// OnExecute, and each call then runs OnUpdate while it has not ended. Returns true while it
		/// runs, false once EndAction has ended it.
		/// </summary>
		public bool Execute(Component agent)
		{
			if (!running)
			{
				this.agent = agent;
				running = true;
				OnExecute();
			}

			if (running)
			{
				OnUpdate();
			}

			return running;
		}

		/// <summary>
		/// Ends the action, successful or not; nothing here reads the result.
		/// </summary>
		public void EndAction(bool success)
		{
			running = false;
		}

		protected virtual void OnExecute()
		{
		}

		protected virtual void OnUpdate()
		{
		}
	}

	public abstract class ActionTask<T> : ActionTask where T : class
	{
		public new T agent
		{
			get { return base.agent as T; }
		}

		internal override Type agentType
		{
			get { return typeof(T); }
		}
	}

	/// <summary>
	/// The component holding an object's variables for its graphs.
	/// </summary>
	public class Blackboard : MonoBehaviour
	{
	}

	public abstract class Graph
	{
	}

	public abstract class BBParameter
	{
	}
}

namespace NodeCanvas.StateMachines
{
	using NodeCanvas.Framework;

	/// <summary>
	/// Runs its state's actions on this object, one after another: each is run every frame on the
	/// object's component of its agent type until it ends.
	/// </summary>
	public class FSMOwner : MonoBehaviour
	{
		public List<ActionTask> actions = new List<ActionTask>();

		private int current;

		void Update()
		{
			if (current >= actions.Count)
			{
				return;
			}

			ActionTask action = actions[current];
			if (!action.Execute(gameObject.GetComponent(action.agentType)))
			{
				current++;
			}
		}
	}
}

namespace ParadoxNotion.Design
{
	/// <summary>
	/// The name a task shows in the editor.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class NameAttribute : Attribute
	{
		public readonly string name;

		public NameAttribute(string name)
		{
			this.name = name;
		}
	}

	/// <summary>
	/// The menu category a task is listed under in the editor.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class CategoryAttribute : Attribute
	{
		public readonly string category;

		public CategoryAttribute(string category)
		{
			this.category = category;
		}
	}
}
