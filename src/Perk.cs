/*
 * Defines one perk: its type picks the stat or action it affects, its condition picks when it
 * applies, optional actorType and buffCondition narrow it, and value sets its size. CalcEffect
 * turns value into a bonus that callers add to a base value, either as a fixed amount or as a
 * share of the base. Activate performs the one-shot action types: cooldown reset, buff event,
 * spawn, crate collection and crate explosion. It rolls activationChance first and returns true
 * only when one of those actions ran, so every other type gets false. Clone copies the serialized
 * settings but not the runtime guard or crate buffer.
 */
using Torrobex.Game;
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Perk
{
	/// <summary>
	/// Values 11–12 are health states, 21 and up are events and state checks, and All (100) is a
	/// wildcard that PerksSystem.CollectActivePerks treats as matching every condition.
	/// </summary>
	public enum Condition
	{
		Always = 1,

		LowHealth = 11,
		FullHealth = 12,

		Kill = 21,
		TakingDamage = 22,
		SkillUse = 23,
		CriticalHit = 24,
		Dodge = 25,
		Multikill = 26,
		Hit = 27,
		Hit2 = 28,
		Hit3 = 29,
		Hit4 = 30,
		Hit5 = 31,
		Surrounded = 32,
		CrateTap = 33,
		HasBuff = 34,
		SkillHit = 35,
		EnemyLowHealth = 36,
		EnemyFullHealth = 37,

		All = 100,
	}

	/// <summary>
	/// All (100) is not a real effect; PerksSystem.CollectActivePerks treats it as matching every
	/// type.
	/// </summary>
	public enum Type
	{
		Attack = 1,
		Armor = 2,
		Skill = 3,
		AttackSpeed = 4,

		CriticalChance = 11,
		CriticalPercent = 12,

		Reward = 21,
		OfflineReward = 22,
		XpGain = 23,

		DodgeChance = 31,
		ReturnDamage = 32,
		ResetCoolDown = 33,
		Buff = 34,
		Defence = 35,
		CoolDown = 36,
		MovementSpeed = 37,
		BossRevive = 38,
		AnyOutgoingDamage = 39,
		Spawn = 40,
		CollectCrates = 41,
		CrateExplode = 42,
		OutBuffValue = 43,
		InBuffValue = 44,

		All = 100,
	}


	[SerializeField] public Type type;
	[SerializeField] public Condition condition;
	[SerializeField] [Tooltip("Use only on targets of this type")] public ActorType actorType = ActorType.All;
	[SerializeField] [Tooltip("Used with HasBuff condition or In/OutBuffValue type")] public Buff.Type buffCondition;
	[SerializeField] public float value;
	[SerializeField] public bool absolute;
	[SerializeField] public float activationChance = 1f;
	[SerializeField] public BuffConfig buffConfig;
	[SerializeField] public bool specialUIDisplay;
	[SerializeField] public float overrideDuration;
	[SerializeField] public SkillSpawned spawnPrefab;
	[SerializeField] public ChestSpawnPreset spawnChest;
	[SerializeField] public string overrideLoc;

	/// <summary>
	/// Set only while Activate runs, so a nested call on the same perk from inside one of its
	/// actions returns false at once instead of recursing.
	/// </summary>
	bool isActive;
	
	/// <summary>
	/// Created on first CollectCrates activation and cleared before each use, so the list is reused
	/// across activations.
	/// </summary>
	List<IngameChestObject> cratesBuffer;


	/// <summary>
	/// With activationChance 0.5 and a skill whose perksActivatePercent is 0.8, the roll passes
	/// when Random.value is at most 0.4; with no skill the modifier is 1, and a chance of 1 always
	/// passes.
	/// </summary>
	bool RollChance(IngameSkill skill)
	{
		float skillPerkModifier = skill == null ? 1f : skill.Config.perksActivatePercent;
		return UnityEngine.Random.value <= activationChance * skillPerkModifier;
	}
	
	/// <summary>
	/// A relative perk with value 0.2 and base 50 gives 10; an absolute perk gives 0.2 whatever the
	/// base.
	/// </summary>
	public float CalcEffect(float baseValue)
	{
		return absolute ? value : baseValue * value;
	}

	bool AffectedByChance()
	{
		return type == Type.ResetCoolDown ||
			type == Type.Buff ||
			type == Type.Spawn ||
			type == Type.CollectCrates ||
			type == Type.CrateExplode;
	}

	public bool Activate(Actor source, Actor target, IngameSkill skill, IngameChestObject crateObj)
	{
		if (isActive) return false;

		var level = Level.current;
		if (level == null) return false;

		// Only the action types roll for chance; stat types such as Attack skip the roll and fall
		// through the switch untouched.
		if (AffectedByChance() && !RollChance(skill)) return false;

		var somethingHappened = false;
		isActive = true;

		switch (type)
		{
			case Type.ResetCoolDown:
			{
				if (source != null)
				{
					source.ResetAllSkillCooldown();
				}

				somethingHappened = true;
				break;
			}
			case Type.Buff:
			{
				EventBus.Instance.BuffPerkActivated(source, target, skill, this);
				somethingHappened = true;
				break;
			}
			case Type.Spawn:
			{
				var spawnCenter = Vector3.zero;
				// Spawns at the target if there is one, else at the source, else at the world
				// origin.
				if (target != null) spawnCenter = target.transform.position; else
				if (source != null) spawnCenter = source.transform.position;

				if (spawnPrefab != null)
				{
					HSUtil.SpawnObject(spawnPrefab.gameObject, spawnCenter, skill);
				}

				if (spawnChest != null)
				{
					EventBus.Instance.SpawnChest2(spawnCenter, spawnChest);
				}

				somethingHappened = true;
				break;
			}
			case Type.CollectCrates:
			{
				var shipPos = level.TheShip.transform.position;
				var shipPickupRadius = level.TheShip.Behaviour.PickupRange;

				if (cratesBuffer == null) cratesBuffer = new List<IngameChestObject>();
				cratesBuffer.Clear();
				Level.current.CollectNearbyCrates(cratesBuffer, shipPos, shipPickupRadius);

				for (var cIndex = 0; cIndex < cratesBuffer.Count; cIndex++)
				{
					var crate = cratesBuffer[cIndex];
					// The crate that triggered this perk is skipped, leaving it to its own pickup
					// path.
					if (crate == crateObj)
					{
						continue;
					}

					// PerksConditions.OnChestOpen ignores crates flagged autoCollect, so these
					// pickups are not counted as a CrateTap.
					crate.autoCollect = true;

					EventBus.Instance.ChestPickup(crate);
				}

				somethingHappened = true;
				break;
			}
			case Type.CrateExplode:
			{
				if (crateObj != null)
				{
					crateObj.DoExplosion();
				}

				somethingHappened = true;
				break;
			}
		}

		// Cleared on the only exit after the flag is set, so the perk can fire again next time.
		isActive = false;

		return somethingHappened;
	}

	/// <summary>
	/// The clone starts with isActive false and no crate buffer, whatever state this instance is
	/// in.
	/// </summary>
	public Perk Clone()
	{
		var clone = new Perk
		{
			type = type,
			condition = condition,
			actorType = actorType,
			buffCondition = buffCondition,
			value = value,
			absolute = absolute,
			buffConfig = buffConfig,
			specialUIDisplay = specialUIDisplay,
			overrideDuration = overrideDuration,
			activationChance = activationChance,
			
			spawnPrefab = spawnPrefab,
			spawnChest = spawnChest,
			
			overrideLoc = overrideLoc,
		};
		return clone;
	}
}
