/*
 * Turns EventBus gameplay events into perk activations for the actor on this GameObject and keeps
 * the perks that must last as timed effects. Each handler keeps only events involving this actor
 * and maps them to a Perk.Condition. Activate asks PerksSystem for matching perks, lets each run
 * its one-shot action, and stores the rest as Effect entries that Update counts down. PerksSystem
 * reads those entries back through GetActivePerks and calls the Check methods to decide state
 * conditions such as low health or being surrounded. perksBuffer is cleared and refilled by
 * ActivateSkillCondition, Activate and GetEffectivePerks.
 */
using Torrobex.Game;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PerksConditions : MonoBehaviour
{
	/// <summary>
	/// A perk left running after its event fired; duration is in gameplay seconds.
	/// </summary>
	public class Effect
	{
		public Perk perk;
		public bool isForever;
		public float duration;


		/// <summary>
		/// With 0.05 s left and a delta of 0.1 s, duration becomes -0.05 and Tick returns true, so
		/// the effect is removed; exactly zero keeps it for one more frame.
		/// </summary>
		public bool Tick(float timeDelta)
		{
			if (isForever) return false;

			duration -= timeDelta;
			return duration < 0f;
		}
	}

	List<Effect> activeEffects;
	Actor actor;
	PerksSystem perksSystem;

	int hitsDealtCounter;
	int hitsReceivedCounter;
	
	readonly List<Perk> perksBuffer = new List<Perk>();
	readonly List<BaseEnemy> enemiesBuffer = new List<BaseEnemy>();

	/// <summary>
	/// PerksSystem requires this component, and both are read from the same GameObject.
	/// </summary>
	void Awake()
	{
		actor = GetComponent<Actor>();
		perksSystem = GetComponent<PerksSystem>();
		activeEffects = new List<Effect>();
	}
	
	/// <summary>
	/// If EventBus does not exist yet at enable time, nothing is subscribed until the component is
	/// enabled again.
	/// </summary>
	void OnEnable()
	{
		var evBus = EventBus.Instance;
		if (evBus == null) return;

		evBus.OnDamageDealt += OnDamageDealt;
		evBus.OnCriticalRolled += OnCriticalRolled;
		evBus.OnMiss += OnMiss;
		evBus.OnActorDied += OnActorDied;
		evBus.OnPlayerSkillUsed += OnPlayerSkillUsed;
		evBus.OnPlayerMultikill += OnPlayerMultikill;
		evBus.OnChestOpen += OnChestOpen;
	}

	void OnDisable()
	{
		var evBus = EventBus.Instance;
		if (evBus == null) return;

		evBus.OnDamageDealt -= OnDamageDealt;
		evBus.OnCriticalRolled -= OnCriticalRolled;
		evBus.OnMiss -= OnMiss;
		evBus.OnActorDied -= OnActorDied;
		evBus.OnPlayerSkillUsed -= OnPlayerSkillUsed;
		evBus.OnPlayerMultikill -= OnPlayerMultikill;
		evBus.OnChestOpen -= OnChestOpen;
	}

	void Update()
	{
		var timeDelta = GameplayTime.DeltaTime;
		if (activeEffects == null) return;

		// Iterates backwards so RemoveAt does not shift an unvisited entry into the current index.
		for (var i = activeEffects.Count - 1; i >= 0; i--)
		{
			if (activeEffects[i].Tick(timeDelta))
			{
				activeEffects.RemoveAt(i);
			}
		}
	}

	void OnDamageDealt(Actor from, Actor to, IngameSkill skill, float finalDamage, bool critical, Volley volley)
	{
		// guard against handling the same skill hit twice
		if (skill == null) return;
		if (skill.PerksHitDone) return;
		skill.PerksHitDone = true;

		if (from == actor)
		{
			if (skill.IsAuto)
			{
				// hitsDealtCounter counts auto-attack hits, and a volley adds to it only while its
				// hitDone is not set. At count 6, Hit, Hit2 and Hit3 all fire, while Hit4 and Hit5
				// do not.
				if (volley == null || !volley.hitDone) 
					hitsDealtCounter ++;
				
				ActivateSkillCondition(Perk.Condition.Hit, from, to, skill, finalDamage);


				if (hitsDealtCounter % 2 == 0)
					ActivateSkillCondition(Perk.Condition.Hit2, from, to, skill, finalDamage);

				if (hitsDealtCounter % 3 == 0)
					ActivateSkillCondition(Perk.Condition.Hit3, from, to, skill, finalDamage);

				if (hitsDealtCounter % 4 == 0)
					ActivateSkillCondition(Perk.Condition.Hit4, from, to, skill, finalDamage);

				if (hitsDealtCounter % 5 == 0)
					ActivateSkillCondition(Perk.Condition.Hit5, from, to, skill, finalDamage);
			}
			else
			{
				ActivateSkillCondition(Perk.Condition.SkillHit, from, to, skill, finalDamage);
			}

		}

		if (to == actor)
		{
			hitsReceivedCounter ++;
			// Source and target are swapped so the attacker becomes the target, which both the
			// actorType filter and ReturnDamage use.
			ActivateSkillCondition(Perk.Condition.TakingDamage, to, from, skill, finalDamage);
		}
	}

	void OnCriticalRolled(Actor from, Actor to, IngameSkill skill, float finalDamage)
	{
		// Only auto-attack crits count; crits from other skills trigger nothing here.
		if (from == actor && skill != null && skill.IsAuto)
		{
			ActivateSkillCondition(Perk.Condition.CriticalHit, from, to, skill, finalDamage);
		}
	}

	void OnMiss(Actor from, Actor to, IngameSkill skill)
	{
		if (to == actor)
		{
			Activate(Perk.Condition.Dodge, from, to, skill);
		}
	}
	
	void OnActorDied(Actor diedActor, Actor killer, IngameSkill skill, bool forced)
	{
		if (killer == actor)
		{
			Activate(Perk.Condition.Kill, killer, diedActor, skill);
		}
	}

	void OnPlayerSkillUsed(IngameSkill skill)
	{
		if (skill == null || skill.IsAuto) return;
		// The ship's actor is always the source, whichever actor this component sits on.
		Activate(Perk.Condition.SkillUse, Level.current.TheShip.Actor, null, skill);
	}
	
	void OnPlayerMultikill(int killsCount)
	{
		Activate(Perk.Condition.Multikill, Level.current.TheShip.Actor, null, null);
	}

	void OnChestOpen(IngameChestObject chestObj)
	{
		if (chestObj == null) return;
		// Skips crates collected automatically, including those flagged by a CollectCrates perk,
		// as well as locked chests.
		if (chestObj.autoCollect) return;
		if (chestObj.PlayerChest.IsLocked) return;
		Activate(Perk.Condition.CrateTap, null, null, null, chestObj);
	}

	/// <summary>
	/// Appends to outList without clearing it and matches type exactly, so Perk.Type.All matches
	/// nothing.
	/// </summary>
	public void GetActivePerks(List<Perk> outList, Perk.Type type)
	{
		for (var i = 0; i < activeEffects.Count; i++)
		{
			var eff = activeEffects[i];
			if (eff == null) continue;

			if (eff.perk.type == type)
			{
				outList.Add(eff.perk);
			}
		}
	}

	/// <summary>
	/// Before normal activation, ReturnDamage perks with this condition strike target from this
	/// actor. For example, a relative value of 0.3 on 100 damage returns 30. Activate then collects
	/// the same perks again, and since Perk.Activate returns false for them they also become timed
	/// effects.
	/// </summary>
	void ActivateSkillCondition(Perk.Condition condition, Actor source, Actor target, IngameSkill skill, float damage)
	{
		perksBuffer.Clear();
		// Passing target makes the perks' actorType filter use the target's type.
		perksSystem.CollectActivePerks(perksBuffer, Perk.Type.All, condition, target);

		for (var i = 0; i < perksBuffer.Count; i++)
		{
			var perk = perksBuffer[i];
			if (perk.type == Perk.Type.ReturnDamage)
			{
				var returnedDamage = perk.CalcEffect(damage);
				target.Hit(actor, returnedDamage, skill, null);
			}
		}

		Activate(condition, source, target, skill);
	}

	/// <summary>
	/// Perks whose Activate returned true are finished, and all others become Effects. Without
	/// stacking, an existing entry for the same perk is reused and its timer restarted. With
	/// stacking, each activation adds a new entry, so a perk can be summed several times by
	/// PerksSystem.ModifyValue. Duration is overrideDuration when positive, otherwise the config
	/// default.
	/// </summary>
	void Activate(Perk.Condition condition, Actor source, Actor target, IngameSkill skill, IngameChestObject crate = null)
	{
		perksBuffer.Clear();
		perksSystem.CollectActivePerks(perksBuffer, Perk.Type.All, condition, target);

		for (var i = 0; i < perksBuffer.Count; i++)
		{
			var perk = perksBuffer[i];
			if (perk == null) continue;
			if (perk.Activate(source, target, skill, crate)) continue;

			Effect eff = null;
			if (!PerksConfig.GetInstance().isStacking)
			{
				eff = activeEffects.Find(x => x.perk == perk);
			}

			if (eff == null)
			{
				eff = new Effect();
				activeEffects.Add(eff);
			}

			eff.perk = perk;
			eff.duration = perk.overrideDuration > 0f ? perk.overrideDuration : PerksConfig.GetInstance().defaultDuration;
		}
	}
	
	public bool CheckSelfLowHealth()
	{
		return CheckLowHealth(actor);
	}

	public bool CheckSelfFullHealth()
	{
		return CheckFullHealth(actor);
	}

	public bool CheckLowHealth(Actor enemy)
	{
		if (enemy == null) return false;
		// With a threshold of 0.3, an actor at 30% HP or less counts as low; a null actor never
		// does.
		return enemy.Health.HPPercent() <= PerksConfig.GetInstance().lowHealthThreshold;
	}

	public bool CheckFullHealth(Actor enemy)
	{
		if (enemy == null) return false;
		return enemy.Health.HPPercent() >= 1f;
	}

	/// <summary>
	/// With surroundEnemiesCount 3, at least 3 enemies must lie within surroundRadius of this
	/// actor.
	/// </summary>
	public bool CheckSurrounded()
	{
		if (actor == null) return false;

		var perksCfg = PerksConfig.GetInstance();
		if (perksCfg == null) return false;

		enemiesBuffer.Clear();
		Level.current.CollectNearbyEnemies(enemiesBuffer, actor.transform.position, perksCfg.surroundRadius);

		return enemiesBuffer.Count >= perksCfg.surroundEnemiesCount;
	}

	public bool CheckHasBuff(Actor target, Buff.Type buffType)
	{
		// With no target every HasBuff perk passes this check.
		if (target == null) return true;
		return target.HasBuff(buffType);
	}
	
	/// <summary>
	/// Builds a fresh list each call. Timed effects are grouped by type, then separate groups are
	/// added for low-health, full-health and surrounded perks that currently apply, so one type can
	/// appear in two groups. Always perks are not included.
	/// </summary>
	public List<List<Perk>> GetEffectivePerks()
	{
		var allGroups = activeEffects.GroupBy(x => x.perk.type).Select(x => x.Select(e => e.perk).ToList()).ToList();
		
		perksBuffer.Clear();
		if (CheckSelfLowHealth()) perksSystem.CollectActivePerks(perksBuffer, Perk.Type.All, Perk.Condition.LowHealth, null);
		if (CheckSelfFullHealth()) perksSystem.CollectActivePerks(perksBuffer, Perk.Type.All, Perk.Condition.FullHealth, null);
		if (CheckSurrounded()) perksSystem.CollectActivePerks(perksBuffer, Perk.Type.All, Perk.Condition.Surrounded, null);

		allGroups.AddRange(perksBuffer.GroupBy(x => x.type).Select(x => x.ToList()).ToList());
		return allGroups;
	}
}
