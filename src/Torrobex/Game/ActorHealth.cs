using UnityEngine;

namespace Torrobex.Game
{
	/// <summary>
	/// Hit points of one actor. The maximum follows the actor: the ship's armor for the player's
	/// side, the progression curves at the actor's level for critters and bosses.
	/// </summary>
	public class ActorHealth
	{
		public float hp = 0f;

		readonly Actor actor = null;

		public ActorHealth(Actor owner)
		{
			actor = owner;
			RefillHP();
		}

		/// <summary>
		/// Read fresh on every call, so armor upgrades and level changes apply at once.
		/// </summary>
		public float MaxHP()
		{
			if (actor == null)
			{
				return 0f;
			}

			float maxHp = 0f;
			switch (actor.Type)
			{
			case ActorType.Player:
			case ActorType.Support:
				PlayerData playerData = PlayerData.Instance;
				if (playerData != null)
				{
					maxHp = playerData.ship.shipBase.TotalArmor();
				}
				if (actor.PerksSystem != null)
				{
					maxHp = actor.PerksSystem.ModifyArmor(maxHp);
				}
				break;
			case ActorType.Critter:
				maxHp = (float)Progression.CritterMaxHP(actor.CharLevel);
				break;
			case ActorType.Boss:
				maxHp = (float)Progression.BossMaxHP(actor.CharLevel);
				break;
			}

			return maxHp;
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
			float maxHp = MaxHP();
			if (maxHp <= 0f)
			{
				return 0f;
			}
			return Mathf.Clamp01(hp / maxHp);
		}

		public void RefillHP()
		{
			hp = MaxHP();
		}
	}
}
