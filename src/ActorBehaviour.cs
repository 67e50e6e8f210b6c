using Torrobex.Game;
using NodeCanvas.Framework;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The state machine of one actor, run each frame on the actor itself with the FSM tasks. Out of
/// combat the ship follows its path, a support follows the ship and an enemy waits. Once a target
/// is in sight the actor slows down and repeats Approach, Face Enemy, auto attack and Wait for idle
/// until the target is dead or out of sight.
/// </summary>
public class ActorBehaviour : MonoBehaviour
{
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
	bool inCombat = false;
	bool fsmStopped = false;
	int combatStep = 0;

	readonly List<BaseEnemy> enemiesBuffer = new List<BaseEnemy>();

	readonly ActionTask followPathTask = new FollowPathTask();
	readonly ActionTask followPlayerTask = new FollowPlayerTask();
	readonly ActionTask stopTask = new StopTask();
	readonly ActionTask slowdownTask = new SlowdownTask();
	readonly ActionTask[] combatTasks = { new ApproachTask(), new FaceEnemyTask(), new AutoAttackTask(), new WaitAttackEndTask() };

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

		if (!inCombat)
		{
			ChooseNewTarget();
			if (currentEnemy != null)
			{
				inCombat = true;
				combatStep = 0;
				slowdownTask.Execute(this);
			}
			return;
		}

		if (!IsValidEnemy(currentEnemy))
		{
			EndCombat();
			return;
		}

		ActionTask task = combatTasks[combatStep];
		// The stance is taken only when there is an attack to make.
		if (task is FaceEnemyTask && !actor.IsAutoSkillAvailable && !actor.HasEnqueuedSkill)
		{
			return;
		}
		if (!task.Execute(this))
		{
			combatStep = (combatStep + 1) % combatTasks.Length;
		}
	}

	//_____________________________________________________________________________________________
	/// <summary>
	/// Back to the out-of-combat state, with no target, running again if it was stopped.
	/// </summary>
	public void Reset()
	{
		fsmStopped = false;
		EndCombatTasks();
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

		float bestDist = sightRange;
		if (actor.IsPlayerTeam)
		{
			enemiesBuffer.Clear();
			level.CollectNearbyEnemies(enemiesBuffer, transform.position, sightRange);
			foreach (BaseEnemy enemy in enemiesBuffer)
			{
				float dist = FlatDistance(enemy.transform.position);
				if (dist <= bestDist && IsValidEnemy(enemy.Actor))
				{
					currentEnemy = enemy.Actor;
					bestDist = dist;
				}
			}
			return;
		}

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
		switch (actor.Type)
		{
		case ActorType.Player:
			followPathTask.Execute(this);
			break;
		case ActorType.Support:
			followPlayerTask.Execute(this);
			break;
		default:
			stopTask.Execute(this);
			break;
		}
	}

	void EndCombat()
	{
		EndCombatTasks();
		Roam();
		EventBus.Instance.ActorNoTargets(actor);
	}

	/// <summary>
	/// Drops the target and ends the running combat task, so the next fight starts afresh.
	/// </summary>
	void EndCombatTasks()
	{
		currentEnemy = null;
		if (inCombat)
		{
			combatTasks[combatStep].EndAction(false);
			SlowDown(false);
		}
		inCombat = false;
		combatStep = 0;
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
