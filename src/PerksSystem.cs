/*
 * Answers which perks affect this actor now and applies them to numbers. Perks are read from
 * player data (ship base, prestiges, consumables) into framePerksBuffer at most once per frame,
 * and only for the player actor; other actor types get an empty list. CollectActivePerks filters
 * that buffer by type, condition and target actor type. Its shorter overload combines Always
 * perks, state conditions checked through PerksConditions, buff-filtered HasBuff perks, and the
 * timed effects PerksConditions keeps. The Modify methods share tmpPerksBuffer and add matching
 * perks' CalcEffect to a base value.
 */
using Torrobex.Game;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(Actor))]
[RequireComponent(typeof(PerksConditions))]
public class PerksSystem : MonoBehaviour
{
	public PerksConditions Conditions
	{
		get { return perksConditions; }
	}

	private Actor actor;
	private PerksConditions perksConditions;

	/// <summary>
	/// Valid until LateUpdate clears frameBufferReady, so perk changes made mid-frame show up on
	/// the next frame.
	/// </summary>
	readonly List<Perk> framePerksBuffer = new List<Perk>();
	readonly List<Perk> tmpPerksBuffer = new List<Perk>();
	bool frameBufferReady;

	void Awake()
	{
		actor = GetComponent<Actor>();
		perksConditions = GetComponent<PerksConditions>();
	}

	void LateUpdate()
	{
		frameBufferReady = false;
	}

	/// <summary>
	/// The flag is set before the early returns, so a fill that fails is not retried within the
	/// same frame.
	/// </summary>
	void FillFrameBuffer()
	{
		frameBufferReady = true;

		if (actor == null) return;

		var plData = PlayerData.Instance;
		if (plData == null) return;

		framePerksBuffer.Clear();
		switch (actor.Type)
		{
			case ActorType.Player:
			{
				if (plData.ship.shipBase != null)
				{
					plData.ship.shipBase.GetPerks(framePerksBuffer, Perk.Type.All, Perk.Condition.All, ActorType.All);
				}

				if (plData.prestiges != null)
				{
					plData.prestiges.GetPerks(framePerksBuffer, Perk.Type.All, Perk.Condition.All, ActorType.All);
				}

				if (plData.consumables != null)
				{
					plData.consumables.GetPerks(framePerksBuffer, Perk.Type.All, Perk.Condition.All, ActorType.All);
				}

				break;
			}
			case ActorType.Boss:
			{
				break;
			}
		}
	}

	/// <summary>
	/// The second step uses the already-raised damage as its base. With base 100, AnyOutgoingDamage
	/// 0.1 gives 110, then Attack 0.2 adds 22 for 132. Relative bonuses therefore compound across
	/// the two steps but only add within one.
	/// </summary>
	public float ModifyDamageOut(float baseDamage, bool isAutoSkill = false, Actor target = null)
	{
		var damage = ModifyValue(Perk.Type.AnyOutgoingDamage, baseDamage, target);
		damage = ModifyValue(isAutoSkill ? Perk.Type.Attack : Perk.Type.Skill, damage, target);

		return damage;
	}

	public float ModifyDamageIn(float baseDamage)
	{
		tmpPerksBuffer.Clear();
		CollectActivePerks(tmpPerksBuffer, Perk.Type.Defence);
		// CalcEffect(1f) yields value whether absolute or not, so Defence perks of 0.2 and 0.3
		// leave a multiplier of 0.5. The clamp keeps defence above 100% from turning damage into
		// healing.
		var totalDefMul = 1f - tmpPerksBuffer.Sum(perk => perk.CalcEffect(1f));
		totalDefMul = Mathf.Max(0f, totalDefMul);

		return totalDefMul * baseDamage;
	}

	/// <summary>
	/// Works on the rate, not the time. A base of 2 s is a rate of 0.5; a relative +0.5 raises it
	/// to 0.75, giving about 1.33 s.
	/// </summary>
	public float ModifyDuration(float baseDuration, bool isAutoSkill = false)
	{
		if (isAutoSkill) return 1f / ModifyValue(Perk.Type.AttackSpeed, 1f / baseDuration, null); else
						 return 1f / ModifyValue(Perk.Type.CoolDown, 1f / baseDuration, null);
	}

	public float ModifyCriticalChance(float baseAmount)
	{
		return ModifyValue(Perk.Type.CriticalChance, baseAmount, null);
	}

	public float ModifyCriticalPercent(float baseAmount)
	{
		return ModifyValue(Perk.Type.CriticalPercent, baseAmount, null);
	}

	public float ModifyDodgeChance(float baseAmount)
	{
		return ModifyValue(Perk.Type.DodgeChance, baseAmount, null);
	}

	/// <summary>
	/// Rounds to the nearest integer, whereas ModifyXp truncates toward zero.
	/// </summary>
	public int ModifyReward(float baseAmount)
	{
		return Mathf.RoundToInt(ModifyValue(Perk.Type.Reward, baseAmount, null));
	}

	public int ModifyOfflineReward(float baseAmount)
	{
		return Mathf.RoundToInt(ModifyValue(Perk.Type.OfflineReward, baseAmount, null));
	}

	public float ModifyArmor(float baseArmor)
	{
		return ModifyValue(Perk.Type.Armor, baseArmor, null);
	}

	public float ModifyReturnDamage(float baseDamage)
	{
		return ModifyValue(Perk.Type.ReturnDamage, baseDamage, null);
	}

	public float ModifySpeed(float baseSpeed)
	{
		return ModifyValue(Perk.Type.MovementSpeed, baseSpeed, null);
	}

	public int ModifyXp(int baseXp)
	{
		return (int)ModifyValue(Perk.Type.XpGain, baseXp, null);
	}

	/// <summary>
	/// Only perks whose buffCondition equals buffType count, and each adds its CalcEffect of the
	/// unmodified base.
	/// </summary>
	public float ModifyOutBuffValue(float baseValue, Buff.Type buffType)
	{
		tmpPerksBuffer.Clear();
		CollectActivePerks(tmpPerksBuffer, Perk.Type.OutBuffValue);

		var value = baseValue;
		for (var i = 0; i < tmpPerksBuffer.Count; i++)
		{
			var perk = tmpPerksBuffer[i];
			if (perk.buffCondition == buffType)
			{
				value += perk.CalcEffect(baseValue);
			}
		}

		return value;
	}

	public float ModifyInBuffValue(float baseValue, Buff.Type buffType)
	{
		tmpPerksBuffer.Clear();
		CollectActivePerks(tmpPerksBuffer, Perk.Type.InBuffValue);

		var value = baseValue;
		for (var i = 0; i < tmpPerksBuffer.Count; i++)
		{
			var perk = tmpPerksBuffer[i];
			if (perk.buffCondition == buffType)
			{
				value += perk.CalcEffect(baseValue);
			}
		}

		return value;
	}
	
	/// <summary>
	/// Bonuses add up: base 50 with a relative 0.2 perk and an absolute 5 perk gives 50 + 10 + 5 =
	/// 65. With no matching perks the value comes back unchanged.
	/// </summary>
	public float ModifyValue(Perk.Type type, float value, Actor target)
	{
		tmpPerksBuffer.Clear();
		CollectActivePerks(tmpPerksBuffer, type, target);

		var totalAmount = value;
		for (var i = 0; i < tmpPerksBuffer.Count; i++)
		{
			var perk = tmpPerksBuffer[i];
			totalAmount += perk.CalcEffect(value);
		}

		return totalAmount;
	}

	public bool HasActiveOfType(Perk.Type perkType)
	{
		tmpPerksBuffer.Clear();
		CollectActivePerks(tmpPerksBuffer, perkType);
		return tmpPerksBuffer.Count > 0;
	}

	/// <summary>
	/// Appends to outList without clearing it. A perk whose actorType is not All matches only when
	/// a target of that type is given, since a null target is treated as All.
	/// </summary>
	public void CollectActivePerks(List<Perk> outList, Perk.Type type, Perk.Condition condition, Actor target)
	{
		if (actor == null) return;

		var plData = PlayerData.Instance;
		if (plData == null) return;

		if (!frameBufferReady)
		{
			FillFrameBuffer();
		}

		var tgtType = target != null ? target.Type : ActorType.All;

		for (var i = 0; i < framePerksBuffer.Count; i++)
		{
			var perk = framePerksBuffer[i];
			if (perk == null) continue;

			if (perk.type == type || type == Perk.Type.All)
			{
				if (perk.condition == condition || condition == Perk.Condition.All) 
				{
					if (perk.actorType == ActorType.All || perk.actorType == tgtType)
					{
						outList.Add(perk);
					}
				}
			}
		}
	}

	public void CollectActivePerks(List<Perk> outList, Perk.Type type, Actor target = null)
	{
		// Always perks are gathered first, then each state condition that currently holds adds its
		// own perks.
		CollectActivePerks(outList, type, Perk.Condition.Always, target);

		if (perksConditions != null)
		{
			if (perksConditions.CheckSelfLowHealth()) CollectActivePerks(outList, type, Perk.Condition.LowHealth, target);
			if (perksConditions.CheckSelfFullHealth()) CollectActivePerks(outList, type, Perk.Condition.FullHealth, target);
			
			// With a null target both enemy health checks are false.
			if (perksConditions.CheckLowHealth(target)) CollectActivePerks(outList, type, Perk.Condition.EnemyLowHealth, target);
			if (perksConditions.CheckFullHealth(target)) CollectActivePerks(outList, type, Perk.Condition.EnemyFullHealth, target);
			
			if (perksConditions.CheckSurrounded()) CollectActivePerks(outList, type, Perk.Condition.Surrounded, target);

			// Every HasBuff perk is gathered and then filtered. The loop covers the whole outList,
			// so HasBuff perks the caller had already added are checked too; i-- keeps the index
			// on the entry that slid into place.
			CollectActivePerks(outList, type, Perk.Condition.HasBuff, target);

			// outList may contain HasBuff perks whose buff the target doesn't have,
			// so remove those
			for (var i = 0; i < outList.Count; i++)
			{
				var perk = outList[i];
				if (perk.condition == Perk.Condition.HasBuff)
				{
					if (!perksConditions.CheckHasBuff(target, perk.buffCondition))
					{
						outList.Remove(perk);
						i--;
					}
				}
			}

			// Timed effects are added after the filter, so they are neither buff-checked nor
			// filtered by actor type.
			perksConditions.GetActivePerks(outList, type);
		}
	}

}
