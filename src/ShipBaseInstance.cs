using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One mount point of the player's ship and the part in it. An empty slot gets its default part
/// when the ship is built.
/// </summary>
[Serializable]
public class SlotInstance : ISerializationCallbackReceiver
{
	public string mountNode;
	public PartInstance part;

	/// <summary>
	/// Looked up in the player's ship base by mount node.
	/// </summary>
	public SlotInfo Info
	{
		get
		{
			ShipBaseInstance shipBase = PlayerData.Instance.ship.shipBase;
			if (shipBase == null || shipBase.PrefabInfo == null)
			{
				return null;
			}
			return shipBase.PrefabInfo.slots.Find(x => x.mountNode == mountNode);
		}
	}

	public bool IsEmpty()
	{
		return part == null || part.Info == null;
	}

	public void OnBeforeSerialize()
	{
	}

	public void OnAfterDeserialize()
	{
		// The serializer fills an empty part field with a blank instance; that means no part.
		if (part != null && string.IsNullOrEmpty(part.infoId))
		{
			part = null;
		}
	}
}

/// <summary>
/// The player's ship base with one slot per mount point of its prefab info.
/// </summary>
[Serializable]
public class ShipBaseInstance
{
	public string infoId;
	public List<SlotInstance> slots = new List<SlotInstance>();

	public ShipBasePrefabInfo PrefabInfo
	{
		get
		{
			ShipBaseInfo info = ShipBasesConfig.GetInstance().GetInfo(infoId);
			return info == null ? null : info.basePrefab;
		}
	}

	public SlotInstance GetSlot(string slotNode)
	{
		return slots.Find(x => x.mountNode == slotNode);
	}

	float TotalPower(PartType type)
	{
		float total = 0f;
		foreach (SlotInstance slot in slots)
		{
			if (!slot.IsEmpty() && slot.part.Info.type == type)
			{
				total += slot.part.Power();
			}
		}
		return total;
	}

	public float TotalAttack()
	{
		return TotalPower(PartType.Attack);
	}

	public float TotalArmor()
	{
		return TotalPower(PartType.Armor);
	}

	public float TotalSkillPower()
	{
		return TotalPower(PartType.Skill);
	}

	/// <summary>
	/// 0 when no part of the type is mounted.
	/// </summary>
	public int HighestEquippedLevel(PartType type)
	{
		int highest = 0;
		foreach (SlotInstance slot in slots)
		{
			if (!slot.IsEmpty() && slot.part.Info.type == type && slot.part.level > highest)
			{
				highest = slot.part.level;
			}
		}
		return highest;
	}

	/// <summary>
	/// True when the player can afford the next level of a mounted part of the type.
	/// </summary>
	public bool CanUpgradeType(PartType type)
	{
		PlayerData playerData = PlayerData.Instance;
		foreach (SlotInstance slot in slots)
		{
			if (!slot.IsEmpty() && slot.part.Info.type == type && playerData.CanAfford(slot.part.LevelUpPrice()))
			{
				return true;
			}
		}
		return false;
	}

	public bool CanUpgradeAny()
	{
		foreach (PartType type in Enum.GetValues(typeof(PartType)))
		{
			if (CanUpgradeType(type))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Appends the perks of the mounted parts that match type, condition and actor type; the All
	/// values on the request side act as wildcards, and ActorType.All on the perk side matches any
	/// target.
	/// </summary>
	public void GetPerks(List<Perk> perks, Perk.Type type, Perk.Condition condition, ActorType targetType)
	{
		foreach (SlotInstance slot in slots)
		{
			if (slot.IsEmpty())
			{
				continue;
			}
			foreach (Perk p in slot.part.rolledPerks)
			{
				if (p == null)
				{
					continue;
				}
				if ((p.type == type || type == Perk.Type.All) &&
					(p.condition == condition || condition == Perk.Condition.All) &&
					(p.actorType == ActorType.All || p.actorType == targetType))
				{
					perks.Add(p);
				}
			}
		}
	}
}

/// <summary>
/// The player's ship.
/// </summary>
[Serializable]
public class PlayerShip
{
	public ShipBaseInstance shipBase;

	public PlayerShip()
	{
		Reset();
	}

	/// <summary>
	/// Back to the default base with each slot's default part at level 1.
	/// </summary>
	public void Reset()
	{
		shipBase = new ShipBaseInstance();
		ShipBasesConfig config = ShipBasesConfig.GetInstance();
		if (config == null)
		{
			return;
		}
		ShipBaseInfo info = config.GetDefault();
		if (info == null)
		{
			return;
		}

		shipBase.infoId = info.id;
		if (info.basePrefab == null)
		{
			return;
		}
		foreach (SlotInfo slotInfo in info.basePrefab.slots)
		{
			SlotInstance slot = new SlotInstance() { mountNode = slotInfo.mountNode };
			if (slotInfo.defaultPart != null)
			{
				slot.part = PartInstance.NewInstance(slotInfo.defaultPart.id, 1);
			}
			shipBase.slots.Add(slot);
		}
	}
}
