using Torrobex.Game;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// The state machine of one actor. Out of combat the ship follows its path, a support follows the
/// ship and an enemy waits. Once a target is in sight the actor approaches it, takes its attack
/// stance, attacks, waits for the attack to end and repeats until the target is dead or out of
/// sight. Its steps are the actions of the FSM tasks (ApproachTask, FaceEnemyTask, ...).
/// </summary>
public class ActorBehaviour : MonoBehaviour
{
	enum State
	{
		Roam,
		Approach,
		FaceEnemy,
		WaitAttackEnd
	}

	[SerializeField]
	private float sightRange = 60f;
	[SerializeField]
	private float pickupRange = 20f;
	[SerializeField]
	private float attackRangeMin = 10f;
	[SerializeField]
	private float attackRangeMax = 30f;

	Actor actor = null;
	BaseMover mover = null;
	Actor currentEnemy = null;
	State state = State.Roam;
	bool approachStarted = false;
	bool fsmStopped = false;

	public float SightRange
	{
		get { return sightRange; }
	}
	public float PickupRange
	{
		get { return pickupRange; }
	}
	public float AttackRangeMid
	{
		get { return (attackRangeMin + attackRangeMax) * 0.5f; }
	}
	public Actor CurrentEnemy
	{
		get { return currentEnemy; }
	}
	public bool EnemyInRange
	{
		get { return currentEnemy != null && FlatDistance(currentEnemy.transform.position) <= attackRangeMax; }
	}
	public bool IsIdle
	{
		get { return actor.Idle; }
	}

	void Awake()
	{
		actor = GetComponent<Actor>();
		mover = GetComponent<BaseMover>();
	}

	void Update()
	{
		if (fsmStopped || !actor.IsAlive)
		{
			return;
		}

		if (state != State.Roam && !IsValidEnemy(currentEnemy))
		{
			EndCombat();
		}

		switch (state)
		{
		case State.Roam:
			ChooseNewTarget();
			if (currentEnemy != null)
			{
				SlowDown(true);
				approachStarted = Approach();
				state = State.Approach;
			}
			break;

		case State.Approach:
			if (!approachStarted)
			{
				approachStarted = Approach();
			}
			// The stance is taken only when there is an attack to make.
			if (EnemyInRange && (actor.IsAutoSkillAvailable || actor.HasEnqueuedSkill))
			{
				PrepareAttackStance();
				state = State.FaceEnemy;
			}
			break;

		case State.FaceEnemy:
			if (!DOTween.IsTweening(transform))
			{
				PerformAttack();
				state = State.WaitAttackEnd;
			}
			break;

		case State.WaitAttackEnd:
			if (IsIdle)
			{
				approachStarted = Approach();
				state = State.Approach;
			}
			break;
		}
	}

	//_____________________________________________________________________________________________
	/// <summary>
	/// Back to the out-of-combat state, with no target, running again if it was stopped.
	/// </summary>
	public void Reset()
	{
		currentEnemy = null;
		fsmStopped = false;
		SlowDown(false);
		Roam();
	}

	public void SetPath(WaypointPath path)
	{
		if (mover == null)
		{
			return;
		}
		mover.SetPath(path);
		FollowPath();
	}

	public void StopFSM()
	{
		fsmStopped = true;
	}

	/// <summary>
	/// The nearest living actor of the other side in sight: enemies for the player's side, the
	/// ship or a support for enemies. None leaves CurrentEnemy empty.
	/// </summary>
	public void ChooseNewTarget()
	{
		currentEnemy = null;
		Level level = Level.current;
		if (level == null)
		{
			return;
		}

		if (actor.IsPlayerTeam)
		{
			BaseEnemy enemy = level.NearestEnemy(transform.position, sightRange);
			if (enemy != null && IsValidEnemy(enemy.Actor))
			{
				currentEnemy = enemy.Actor;
			}
			return;
		}

		float bestDist = sightRange;
		if (level.TheShip != null && IsValidEnemy(level.TheShip.Actor))
		{
			currentEnemy = level.TheShip.Actor;
			bestDist = FlatDistance(currentEnemy.transform.position);
		}
		foreach (BaseSupport support in level.activeSupport)
		{
			if (support == null || !IsValidEnemy(support.Actor))
			{
				continue;
			}
			float dist = FlatDistance(support.transform.position);
			if (dist < bestDist)
			{
				currentEnemy = support.Actor;
				bestDist = dist;
			}
		}
	}

	//_____________________________________________________________________________________________
	// Task actions

	/// <summary>
	/// Starts moving to attack range of the current enemy; false when there is nothing to approach
	/// yet.
	/// </summary>
	public bool Approach()
	{
		if (currentEnemy == null || mover == null)
		{
			return false;
		}
		mover.ApproachTarget(currentEnemy.transform, AttackRangeMid);
		return true;
	}

	public void ApproachPlayer()
	{
		Level level = Level.current;
		if (mover == null || level == null || level.TheShip == null)
		{
			return;
		}
		mover.FollowTarget(level.TheShip.transform);
	}

	public void FollowPath()
	{
		if (mover != null)
		{
			mover.FollowPath();
		}
	}

	public void PrepareAttackStance()
	{
		if (currentEnemy != null)
		{
			actor.PrepareAttackStance(currentEnemy.transform.position);
		}
	}

	public void PerformAttack()
	{
		actor.PerformAttack(currentEnemy, true, false);
	}

	public void SlowDown(bool slow)
	{
		if (mover != null)
		{
			mover.SlowDown(slow);
		}
	}

	public void Stop()
	{
		if (mover != null)
		{
			mover.Stop();
		}
	}

	//_____________________________________________________________________________________________

	/// <summary>
	/// Out of combat the ship follows its path, a support follows the ship and an enemy waits.
	/// </summary>
	void Roam()
	{
		state = State.Roam;
		switch (actor.Type)
		{
		case ActorType.Player:
			FollowPath();
			break;
		case ActorType.Support:
			ApproachPlayer();
			break;
		default:
			Stop();
			break;
		}
	}

	void EndCombat()
	{
		currentEnemy = null;
		SlowDown(false);
		Roam();
		EventBus.Instance.ActorNoTargets(actor);
	}

	bool IsValidEnemy(Actor other)
	{
		return other != null && other.IsAlive && other.gameObject.activeInHierarchy && FlatDistance(other.transform.position) <= sightRange;
	}

	float FlatDistance(Vector3 point)
	{
		Vector3 dir = point - transform.position;
		dir.y = 0f;
		return dir.magnitude;
	}
}
