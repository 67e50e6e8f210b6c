/*
 * Each fixed step, pulls or pushes and spins nearby enemies, and crates if enabled, on behalf of
 * the skill that spawned it, and stuns the enemies it affects. Force and torque fade linearly to
 * zero over the final slowdownTimePortion of the skill's lifetime. In Start it can shift itself
 * clear of nearby Land and Player colliders, and it can schedule a splash explosion after
 * explodeTime of gameplay time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Torrobex.Game;

public class ForcePoint : MonoBehaviour
{
	public float				radius;
	public float				visualRadius;
	public float				force;
	public float				torque;
	public bool					fitInScene = true;
	public float				slowdownTimePortion = 0.2f;
	public bool					explode;
	public float				explodeTime = 1;
	public bool					affectEnemies = true;
	public bool					affectCrates = false;

	IngameSkill parentSkill;
	float timeStarted;

	public InfoClip explodeSound;


	readonly List<BaseEnemy> enemiesBuffer = new List<BaseEnemy>();
	readonly List<IngameChestObject> cratesBuffer = new List<IngameChestObject>();


	void Start()
	{
		SkillSpawned skillSpawned = GetComponent<SkillSpawned>();
		if (skillSpawned != null)
		{
			parentSkill = skillSpawned.Skill;
		}

		timeStarted = Time.fixedTime;


		if (fitInScene)
			FitToScene();

		if (explode)
			StartCoroutine(ExplodeCR());
	}

	void FixedUpdate()
	{

		if (parentSkill == null)
			return;

		Level level = Level.current;
		if (level == null)	return;
		if (level.IsPaused) return;

		float forceVal = force;
		float torqueVal = torque;

		// For example, a lifetime of 5 and a portion of 0.2 start the fade in the last 1 s, and
		// 0.5 s left gives half force and half torque.
		float timeLeft = Mathf.Clamp(timeStarted + parentSkill.Config.lifeTime - Time.fixedTime, 0, parentSkill.Config.lifeTime);
		if (timeLeft < parentSkill.Config.lifeTime * slowdownTimePortion)
		{
			forceVal = forceVal * timeLeft / (parentSkill.Config.lifeTime * slowdownTimePortion);
			torqueVal = torqueVal * timeLeft / (parentSkill.Config.lifeTime * slowdownTimePortion);
		}

		if (affectEnemies)
		{
			enemiesBuffer.Clear();
			level.CollectNearbyEnemies(enemiesBuffer, this.transform.position, radius);

			for (int i = 0; i < enemiesBuffer.Count; i++)
			{
				BaseEnemy enemy = enemiesBuffer[i];

				if (enemy == null)
					continue;

				AffectBody(enemy.Actor.Body, forceVal, torqueVal);
				// Called on every fixed step while the enemy is in range.
				enemy.Actor.Stun(1f);
			}
		}

		if (affectCrates)
		{
			cratesBuffer.Clear();
			level.CollectNearbyCrates(cratesBuffer, this.transform.position, radius);
			foreach (var crate in cratesBuffer)
			{
				AffectBody(crate.Body, forceVal, torqueVal);
			}
		}

	}

	/// <summary>
	/// Bends the pull direction around the up axis: 0° at or beyond radius, up to 90° at the
	/// center, so a body at half the radius is turned 45°. A positive force pulls inward and a
	/// negative force pushes outward. VelocityChange ignores the body's mass.
	/// </summary>
	void AffectBody(Rigidbody body, float forceVal, float torqueVal)
	{

		if (body == null)	return;

		Vector3 attractVector = (this.transform.position - body.transform.position);
		float dist = attractVector.magnitude;

		float dirCoef = Mathf.Clamp(dist / radius, 0f, 1f);

		float angleMax = 90;
		float angleToAdd = angleMax * (1f - dirCoef);

		Quaternion rotate = Quaternion.AngleAxis(angleToAdd, Vector3.up);
		Vector3 targetVector = rotate * attractVector.normalized;

		if (!Mathf.Approximately(forceVal, 0f))
			body.AddForce(forceVal * targetVector, ForceMode.VelocityChange);

		// The spin direction follows the sign of the field force, not the faded value, so a
		// positive force always spins about -up.
		body.AddTorque(torqueVal * -Mathf.Sign(force) * Vector3.up, ForceMode.VelocityChange);
	}

	/// <summary>
	/// Raycasts from this point toward the pivot of each Land or Player collider within
	/// visualRadius. Hits closer than visualRadius contribute their horizontal normals, and the
	/// point moves along the combined direction by the deepest overlap. For example, visualRadius 3
	/// and a nearest hit at 1 move it 2 units.
	/// </summary>
	void FitToScene()
	{
		Vector3 pos = this.transform.position;

		int layerMask = (1 << LayerMask.NameToLayer("Land")) | (1 << LayerMask.NameToLayer("Player"));

		Collider[] result = Physics.OverlapSphere(pos, visualRadius, layerMask);
		Vector3 offset = Vector3.zero;
		float maxAmount = 0;

		foreach (var r in result)
		{
			RaycastHit rh;
			Vector3 testVector = r.transform.position - pos;
			if (Physics.Raycast(pos, testVector, out rh, testVector.magnitude, layerMask))
			{
				float amount = visualRadius - rh.distance;
				if (amount > 0)
				{
					if (amount > maxAmount)
					{
						maxAmount = amount;
					}

					Vector3 repelVec = rh.normal;
					repelVec.y = 0;
					repelVec.Normalize();

					offset += repelVec;
					// Normalizing after each addition keeps the offset a unit direction, so its
					// length comes only from maxAmount.
					offset.Normalize();
					Debug.DrawLine(rh.point, rh.point + repelVec, Color.red, 10);
				}
			}
		}

		this.transform.position += offset * (maxAmount);


		Debug.DrawLine(pos, this.transform.position, Color.red, 10);
	}

	/// <summary>
	/// Because Start calls FitToScene first, the explosion uses the fitted position. It waits in
	/// gameplay time and is credited to the skill's owner.
	/// </summary>
	IEnumerator ExplodeCR()
	{
		if (parentSkill == null)
			yield break;

		yield return new WaitGameplayTime(explodeTime);

		AudioMgr.Instance.PlaySFX(explodeSound);

		EventBus.Instance.SplashExplosion(parentSkill.OwnerActor, transform.position, parentSkill);

		yield break;

	}
}
