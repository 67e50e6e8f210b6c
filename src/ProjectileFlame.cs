/*
 * Leaves a flame object at ground level where the shot explodes, facing its horizontal velocity,
 * unless another shot of the same volley already exploded; with the sweep overridden to do
 * nothing, it ends only through Update's height check or an outside Explode call.
 */
using UnityEngine;
using Torrobex.Game;

public class ProjectileFlame : Projectile
{
	[SerializeField] private GameObject flamePrefab;

	protected override void OnFixedUpdate()
	{
	}

	protected override void OnExplode()
	{
		if (flamePrefab == null)
			return;
		if (body == null)
			return;
		if (parentVolley != null && parentVolley.hitDone)
			return;

		var go = GameObject.Instantiate(flamePrefab);

		Vector3 pos = transform.position;
		pos.y = 0;
		go.transform.position = pos;

		Vector3 speed = body.velocity;
		speed.y = 0;
		go.transform.LookAt(pos + speed);

		SkillSpawned spawn = go.GetComponent<SkillSpawned>();
		if (spawn != null)
		{
			spawn.Skill = skill;
		}
	}
}
