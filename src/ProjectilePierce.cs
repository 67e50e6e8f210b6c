using UnityEngine;
using Torrobex.Game;
using System.Collections.Generic;

/// <summary>
/// Passes through enemies, damaging each one it touches, and explodes after selfDistructTime of
/// fixed steps.
/// </summary>
public class ProjectilePierce : Projectile
{
	[SerializeField] private float selfDistructTime = 5f;
	
	private readonly List<Actor> hitTargets = new List<Actor>();
	private float timeLeft;

	protected override void OnLaunch()
	{
		hitTargets.Clear();
		timeLeft = selfDistructTime;
	}

	protected override void OnFixedUpdate()
	{
		base.OnFixedUpdate();

		timeLeft -= Time.fixedDeltaTime;
		if (timeLeft <= 0)
		{
			Explode(transform.position, null);
		}
	}

	protected override void OnTargetHit(Actor target, Vector3 pos)
	{
		// Every target it has hit is skipped, so the shot cannot damage one again on the
		// following steps while still overlapping it, nor when it overlaps two at once.
		if (hitTargets.Contains(target))
		{
			return;
		}
		hitTargets.Add(target);

		if (attacker.DealDamage(skill, target, 1))
		{
			PlayExplodeParticles(pos);
			PlayExplodeSound();
		}
	}	
}
