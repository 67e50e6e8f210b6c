// Stand-in for DOTween (DG.Tweening): a small tween runner advanced by the player loop.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening.Core
{
	public delegate void DOSetter<in T>(T pNewValue);

	/// <summary>
	/// The hidden object's script: its Update advances every tween by the frame's scaled time, or
	/// its unscaled time for a tween set to update independently.
	/// </summary>
	public class DOTweenComponent : MonoBehaviour
	{
		void Update()
		{
			DOTween.Update(Time.deltaTime, Time.unscaledDeltaTime);
		}
	}
}

namespace DG.Tweening
{
	public delegate void TweenCallback();

	public abstract class Tween
	{
		internal object target;
		internal bool isActive = true;
		internal bool isPlaying = true;
		internal bool inSequence;
		internal bool isIndependentUpdate;
		private TweenCallback onComplete;

		public Tween OnComplete(TweenCallback action)
		{
			onComplete = action;
			return this;
		}

		public Tween SetUpdate(bool isIndependentUpdate)
		{
			this.isIndependentUpdate = isIndependentUpdate;
			return this;
		}

		public virtual void Kill()
		{
			isActive = false;
		}

		/// <summary>
		/// Advances by dt; at its end the tween completes and calls its OnComplete. A tween whose
		/// target object was destroyed is killed instead.
		/// </summary>
		internal void Update(float dt)
		{
			if (!isActive || !isPlaying)
			{
				return;
			}

			Object unityTarget = target as Object;
			if ((object)unityTarget != null && unityTarget == null)
			{
				Kill();
				return;
			}

			if (!Step(dt))
			{
				return;
			}

			isActive = false;
			if (onComplete != null)
			{
				onComplete();
			}
		}

		/// <summary>
		/// Returns true once the tween has reached its end.
		/// </summary>
		protected abstract bool Step(float dt);
	}

	/// <summary>
	/// Moves one value from its start to its end over the duration, with DOTween's default ease
	/// (OutQuad). The start is taken on the first step, as DOTween takes it when the tween starts.
	/// </summary>
	public class Tweener : Tween
	{
		private readonly float duration;
		private readonly System.Func<Core.DOSetter<float>> startup;
		private Core.DOSetter<float> apply;
		private float elapsed;

		internal Tweener(object target, float duration, System.Func<Core.DOSetter<float>> startup)
		{
			this.target = target;
			this.duration = duration;
			this.startup = startup;
		}

		protected override bool Step(float dt)
		{
			if (apply == null)
			{
				apply = startup();
			}

			elapsed += dt;
			float t = duration <= 0f ? 1f : Mathf.Clamp01(elapsed / duration);
			apply(t * (2f - t));
			return t >= 1f;
		}
	}

	/// <summary>
	/// Runs its joined tweens side by side and completes when the last of them has ended.
	/// </summary>
	public class Sequence : Tween
	{
		private readonly List<Tween> joined = new List<Tween>();

		public Sequence Join(Tween t)
		{
			t.inSequence = true;
			joined.Add(t);
			return this;
		}

		public override void Kill()
		{
			base.Kill();
			foreach (Tween t in joined)
			{
				t.Kill();
			}
		}

		protected override bool Step(float dt)
		{
			bool done = true;
			foreach (Tween t in joined.ToArray())
			{
				t.Update(dt);
				if (t.isActive)
				{
					done = false;
				}
			}
			return done;
		}
	}

	public static class DOTween
	{
		// Every live tween, those joined in a sequence too, so that calls by target find them.
		private static readonly List<Tween> tweens = new List<Tween>();
		private static Core.DOTweenComponent runner;

		public static Tweener To(Core.DOSetter<float> setter, float startValue, float endValue, float duration)
		{
			return Add(new Tweener(null, duration, () =>
			{
				return x => setter(startValue + (endValue - startValue) * x);
			}));
		}

		public static Sequence Sequence()
		{
			return Add(new Sequence());
		}

		/// <summary>
		/// Each of these acts on the live tweens whose target is the given object and returns how
		/// many it changed.
		/// </summary>
		public static int Kill(object target)
		{
			int count = 0;
			foreach (Tween t in Targeting(target))
			{
				t.Kill();
				count++;
			}
			return count;
		}

		public static int Pause(object target)
		{
			int count = 0;
			foreach (Tween t in Targeting(target))
			{
				if (t.isPlaying)
				{
					t.isPlaying = false;
					count++;
				}
			}
			return count;
		}

		public static int Play(object target)
		{
			int count = 0;
			foreach (Tween t in Targeting(target))
			{
				if (!t.isPlaying)
				{
					t.isPlaying = true;
					count++;
				}
			}
			return count;
		}

		public static bool IsTweening(object target, bool alsoCheckIfIsPlaying = false)
		{
			foreach (Tween t in Targeting(target))
			{
				if (!alsoCheckIfIsPlaying || t.isPlaying)
				{
					return true;
				}
			}
			return false;
		}

		//_________________________________________________________________________________________
		internal static T Add<T>(T tween) where T : Tween
		{
			tweens.Add(tween);
			if (runner == null)
			{
				GameObject go = new GameObject("[DOTween]");
				runner = go.AddComponent<Core.DOTweenComponent>();
				Object.DontDestroyOnLoad(go);
			}
			return tween;
		}

		internal static void Update(float dt, float unscaledDt)
		{
			// A sequence advances the tweens joined to it.
			foreach (Tween t in tweens.ToArray())
			{
				if (!t.inSequence)
				{
					t.Update(t.isIndependentUpdate ? unscaledDt : dt);
				}
			}
			tweens.RemoveAll(t => !t.isActive);
		}

		private static List<Tween> Targeting(object target)
		{
			return tweens.FindAll(t => t.isActive && t.target != null && ReferenceEquals(t.target, target));
		}
	}

	public static class ShortcutExtensions
	{
		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
		{
			return DOTween.Add(new Tweener(target, duration, () =>
			{
				Vector3 from = target.position;
				return x => target.position = Vector3.Lerp(from, endValue, x);
			}));
		}

		public static Tweener DOMove(this Rigidbody target, Vector3 endValue, float duration)
		{
			return DOTween.Add(new Tweener(target, duration, () =>
			{
				Vector3 from = target.position;
				return x => target.transform.position = Vector3.Lerp(from, endValue, x);
			}));
		}

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return DOTween.Add(new Tweener(target, duration, () =>
			{
				Vector3 from = target.localScale;
				return x => target.localScale = Vector3.Lerp(from, endValue, x);
			}));
		}

		public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
		{
			return DOTween.Add(new Tweener(target, duration, () =>
			{
				Quaternion from = target.rotation;
				Quaternion to = Quaternion.Euler(endValue);
				return x => target.rotation = Quaternion.Slerp(from, to, x);
			}));
		}
	}
}
