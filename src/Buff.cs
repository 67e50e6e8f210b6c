using Torrobex.Game;
using UnityEngine;

/// <summary>
/// A running buff on one actor: it acts actPerSecond times a second until its active time runs
/// out or the actor dies.
/// </summary>
public class Buff
{
	public enum Type
	{
		None = 0,
		Damage = 1
	}

	public readonly BuffConfig config;

	readonly Actor source;
	readonly Actor target;
	readonly IngameSkill skill;
	float timeLeft;
	float nextActTime;

	public bool IsDone
	{
		get { return timeLeft <= 0f || target == null || !target.IsAlive; }
	}

	public Buff(BuffConfig buffConfig, Actor sourceActor, Actor targetActor, IngameSkill sourceSkill)
	{
		config = buffConfig;
		source = sourceActor;
		target = targetActor;
		skill = sourceSkill;
	}

	public void OnStart()
	{
		timeLeft = config.activeTime;
		nextActTime = ActInterval();
	}

	public void Update()
	{
		if (IsDone)
		{
			return;
		}

		float dt = Time.deltaTime;
		timeLeft -= dt;
		nextActTime -= dt;
		if (nextActTime <= 0f)
		{
			nextActTime += ActInterval();
			Act();
		}
	}

	/// <summary>
	/// A dead actor's buffs end with it.
	/// </summary>
	public void OnActorDieAnimEnd()
	{
		timeLeft = 0f;
	}

	float ActInterval()
	{
		return config.actPerSecond > 0f ? 1f / config.actPerSecond : config.activeTime;
	}

	/// <summary>
	/// The value is scaled by the source's out-buff perks and then by the target's in-buff perks.
	/// For example, value 0.1 on a 200 damage skill deals 20 per act.
	/// </summary>
	void Act()
	{
		float value = config.value;
		if (source != null && source.PerksSystem != null)
		{
			value = source.PerksSystem.ModifyOutBuffValue(value, config.type);
		}
		if (target.PerksSystem != null)
		{
			value = target.PerksSystem.ModifyInBuffValue(value, config.type);
		}

		switch (config.type)
		{
		case Type.Damage:
			if (skill != null && source != null)
			{
				target.Hit(source, value * skill.GetDamage(), skill);
			}
			break;
		}
	}
}
