/*
 * Turns the shot into a chain that flies at one target after another. On launch it starts a
 * self-destruct timer and heads for the nearest living enemy within distance. A hit on the current
 * target damages it; then, while fewer than chainLength enemies have been picked, the shot hides
 * its visual, stops for chainPause and heads for the nearest enemy not yet chained. Otherwise, or
 * when no candidate is left, it is returned to the pool. The chain list is shared by target choice
 * and the hit handler, and it is cleared on each launch.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Torrobex.Game;
using UnityEngine;

public class ProjectileChained : Projectile
{
	[SerializeField] private float chainLength = 3;
	[SerializeField] private float chainPause = .5f;
	[SerializeField] private float speed;
	[SerializeField] private float distance;
	[SerializeField] private float selfDistructTime = 5;
	[SerializeField] private GameObject visual;

	private BaseEnemy currentTarget;
	private readonly List<BaseEnemy> chain = new List<BaseEnemy>();
	private Coroutine selfDestructCR;
	private bool paused;
	

	protected override void OnFixedUpdate()
	{
		// Dropping a target that dies in flight lets OnTargetHit accept a hit on any enemy actor
		// instead.
		if (currentTarget != null && !currentTarget.Actor.IsAlive)
		{
			currentTarget = null;
		}

		base.OnFixedUpdate();
	}

	protected override void OnLaunch()
	{
		chain.Clear();

		if (selfDestructCR != null)
		{
			StopCoroutine(selfDestructCR);
		}
		// Restarts the timer, so each launch gets the full selfDistructTime.
		selfDestructCR = StartCoroutine(SelfDestructCR());

		ChooseNextTarget();
	}

	protected override void OnTargetHit(Actor target, Vector3 pos)
	{
		if (currentTarget != null && target != currentTarget.Actor)
		{
			return;
		}

		// Damages through the overload that takes no volley, and the shot is not exploded here, so
		// it can carry on.
		if (attacker.DealDamage(skill, target, 1))
		{
			PlayExplodeParticles(pos);
			PlayExplodeSound();
		}

		// The chain count includes the current target: with chainLength 3, picks happen at launch
		// and after the first and second hits, and the third hit releases the shot.
		if (chain.Count < chainLength)
		{
			StartCoroutine(NextTargetCR());
		}
		else
		{
			ReleaseSelf();
		}
	}

	private void ChooseNextTarget()
	{
		Level level = Level.current;
		if (level == null)
			return;

		currentTarget = null;
		// Candidates are active, living enemies not already chained and within distance of the
		// shot's current position, nearest first.
		List<BaseEnemy> candidates = level.activeEnemies.
			FindAll(x =>
				x.gameObject.activeInHierarchy 				// Не мертв
				&& x.Actor.IsAlive
				&& !chain.Contains(x) 						// Не в цепочке
				&& Vector3.Distance(transform.position, x.transform.position) <= distance	// В пределах дистанции
			).
			OrderBy(x => Vector3.Distance(transform.position, x.transform.position)). 		// сортируем по удаленности
			ToList();

		if (candidates.Count == 0)
			return;
		
		currentTarget = candidates.First();		// выбираем ближнего
		chain.Add(currentTarget);			// добавляем в цепочку
		// Velocity is aimed once, at the target's position at the moment of choice, and is not
		// steered again afterwards.
		body.velocity = speed * (currentTarget.transform.position - transform.position).normalized;
		transform.LookAt(transform.position + body.velocity);		// поворачиваем во время движения к цели
	}

	IEnumerator SelfDestructCR()
	{
		yield return new WaitGameplayTime(selfDistructTime);
		Explode(transform.position, null);
	}

	IEnumerator NextTargetCR()
	{
		paused = true;
		// While paused the shot stands still with its visual hidden.
		body.velocity = Vector3.zero;
		if (visual != null)
			visual.SetActive(false);
		yield return new WaitGameplayTime(chainPause);
		if (visual != null)
			visual.SetActive(true);
		paused = false;

		ChooseNextTarget();
		if (currentTarget == null)
		{
			ReleaseSelf();
		}
	}
}
