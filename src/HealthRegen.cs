using Torrobex.Game;
using UnityEngine;

/// <summary>
/// Mends the actor between fights: every hpRegainInterval seconds it regains hpRegainPercent of
/// its maximum HP while it is alive and has no enemy.
/// </summary>
public class HealthRegen : MonoBehaviour
{
	Actor actor = null;
	ActorBehaviour behaviour = null;
	float timer = 0f;

	void Awake()
	{
		actor = GetComponent<Actor>();
		behaviour = GetComponent<ActorBehaviour>();
	}

	void Update()
	{
		GlobalConfig config = GlobalConfig.GetInstance();
		timer += Time.deltaTime;
		if (timer < config.hpRegainInterval)
		{
			return;
		}
		timer = 0f;

		if (actor == null || !actor.IsAlive)
		{
			return;
		}
		if (behaviour != null && behaviour.CurrentEnemy != null)
		{
			return;
		}

		ActorHealth health = actor.Health;
		float maxHp = health.MaxHP();
		health.hp = Mathf.Min(health.hp + maxHp * config.hpRegainPercent, maxHp);
	}
}
