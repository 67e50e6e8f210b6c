using UnityEngine;

namespace Torrobex.Game
{
	/// <summary>
	/// Hit points of one actor. The maximum follows the actor: the ship's armor for the player's
	/// side, the progression curves at the actor's level for critters and bosses. It is taken on
	/// each refill, so an armor upgrade or a new level counts from the next refill.
	/// </summary>
	public class ActorHealth
	{
		public float hp = 0f;

		readonly Actor actor = null;
		float maxHp = 0f;

		public ActorHealth(Actor owner)
		{
			actor = owner;
			RefillHP();
		}

		public float MaxHP()
		{
			return maxHp;
		}

		/// <summary>
		/// Armor perks may depend on the health itself (low health), so they read the maximum of
		/// the previous refill.
		/// </summary>
		float CalcMaxHP()
		{
			if (actor == null)
			{
				return 0f;
			}

			float max = 0f;
			switch (actor.Type)
			{
			case ActorType.Player:
			case ActorType.Support:
				PlayerData playerData = PlayerData.Instance;
				if (playerData != null)
				{
					max = playerData.ship.shipBase.TotalArmor();
				}
				if (actor.PerksSystem != null)
				{
					max = actor.PerksSystem.ModifyArmor(max);
				}
				break;
			case ActorType.Critter:
				max = (float)Progression.CritterMaxHP(actor.CharLevel);
				break;
			case ActorType.Boss:
				max = (float)Progression.BossMaxHP(actor.CharLevel);
				break;
			}

			return max;
		}

		/// <summary>
		/// HP never drops below zero.
		/// </summary>
		public void Hit(float damage)
		{
			hp = Mathf.Max(0f, hp - damage);
		}

		public bool IsAlive()
		{
			return hp > 0f;
		}

		/// <summary>
		/// 0..1 of the maximum; 0 when the maximum is 0.
		/// </summary>
		public float HPPercent()
		{
			if (maxHp <= 0f)
			{
				return 0f;
			}
			return Mathf.Clamp01(hp / maxHp);
		}

		public void RefillHP()
		{
			float max = CalcMaxHP();
			maxHp = max;
			hp = max;
		}
	}
}
