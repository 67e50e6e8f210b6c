using UnityEngine;
using Torrobex.Game;

/// <summary>
/// Passes through enemies, damaging each one it touches, and explodes after selfDistructTime of
/// fixed steps.
/// </summary>
public class ProjectilePierce : Projectile
{
	[SerializeField] private float selfDistructTime = 5f;
	
	private Actor lastTarget;
	private float timeLeft;

	protected override void OnLaunch()
	{
		lastTarget = null;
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
		// Only the target it just hit is skipped, so the shot cannot damage it again on the
		// following steps while still overlapping it.
		if (lastTarget != null && target == lastTarget)
		{
			return;
		}
		lastTarget = target;

		if (attacker.DealDamage(skill, target, 1))
		{
			PlayExplodeParticles(pos);
			PlayExplodeSound();
		}
	}	
}
