/*
 * Deals periodic damage to enemies within a radius on behalf of the skill that spawned it. Every
 * damageDealInterval seconds of fixed time it gathers nearby enemies, optionally trims them to
 * maxEnemyCount by random or closest selection, and damages each one with a coefficient scaled by
 * the elapsed share of the skill's lifetime. Without a parent skill from SkillSpawned it does
 * nothing.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class DamageArea : MonoBehaviour
{
	public enum EnemySelecetion
	{
		All,
		Random,
		Closest
	}

	public float radius;
	public float damageDealInterval = 0.3f;
	[Tooltip("Max enemies count to affect on every hit, 0 means no limit.")]
	public int	maxEnemyCount;
	public EnemySelecetion enemySelection;

	IngameSkill parentSkill;
	float lastDamageDealt;
	List<BaseEnemy> enemiesBuffer = new List<BaseEnemy>();

	void Start()
	{
		SkillSpawned skillSpawned = GetComponent<SkillSpawned>();
		if (skillSpawned != null)
		{
			parentSkill = skillSpawned.Skill;
		}

		// Starting the clock here means the first hit comes only after a full interval.
		lastDamageDealt = Time.fixedTime;
	}
	
	void FixedUpdate()
	{
		if (parentSkill == null)	return;
		Level level = Level.current;
		if (level == null)	return;
		// While paused, lastDamageDealt does not advance, so the first tick after a pause sees a
		// larger deltaTime and a larger coefficient.
		if (level.IsPaused)	return;

		var deltaTime = Time.fixedTime - lastDamageDealt;
		if (parentSkill != null && deltaTime > damageDealInterval)
		{
			lastDamageDealt = Time.fixedTime;

			enemiesBuffer.Clear();
			level.CollectNearbyEnemies(enemiesBuffer, this.transform.position, radius);

			if (enemiesBuffer.Count == 0)
				return;

			if (maxEnemyCount > 0)
			{
				// For example, 7 enemies found with a limit of 3 keeps 3.
				int resultCount = Mathf.Min(enemiesBuffer.Count, maxEnemyCount);
				switch (enemySelection)
				{
					case EnemySelecetion.Random:
						enemiesBuffer.Shuffle();
						// GetRange returns a new list, so the field is replaced rather than
						// trimmed in place.
						enemiesBuffer = enemiesBuffer.GetRange(0, resultCount);
						break;
					case EnemySelecetion.Closest:
						enemiesBuffer = enemiesBuffer.OrderBy(x => Vector3.Distance(transform.position, x.transform.position)).ToList().GetRange(0, resultCount);
						break;
					case EnemySelecetion.All:
					default:
						break;
				}
			}

			// For example, 0.32 s since the last hit with a lifetime of 4 s gives 0.08, so the
			// coefficients add up to about 1 over the whole lifetime.
			float coef = deltaTime / parentSkill.Config.lifeTime;

			foreach (var enemy in enemiesBuffer)
			{
				parentSkill.OwnerActor.DealDamage(parentSkill, enemy.Actor, coef);
			}
		}
	}
}
