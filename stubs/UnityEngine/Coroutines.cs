// Stand-in for the Unity engine: Coroutine and the yield instructions a coroutine waits on.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal int waitFrame;
		internal bool waitAtEnd;
		internal float resumeTime;
		internal bool done;
		internal string methodName;

		internal Coroutine() { }
	}

	// Waits in scaled time.
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	// Keeps the coroutine waiting, frame by frame, while keepWaiting is true.
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current { get { return null; } }

		public bool MoveNext() { return keepWaiting; }

		public void Reset() { }
	}

	// Waits in unscaled time.
	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		private readonly float waitUntil;

		public WaitForSecondsRealtime(float time) { waitUntil = Time.unscaledTime + time; }

		public override bool keepWaiting { get { return Time.unscaledTime < waitUntil; } }
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		private readonly Func<bool> predicate;

		public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }

		public override bool keepWaiting { get { return !predicate(); } }
	}

	// A background operation (here: a scene load) a coroutine can wait on.
	public class AsyncOperation : YieldInstruction
	{
		internal bool done;
		internal string sceneName;

		public bool isDone { get { return done; } }

		public float progress { get { return done ? 1f : 0f; } }

		internal AsyncOperation() { }
	}
}
