using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A ship part the player owns: the id links it to its PartInfo, and its perks are rolled once
/// when it is made, so each instance keeps its own values.
/// </summary>
[Serializable]
public class PartInstance
{
	public string infoId;
	public int level = 1;
	/// <summary>
	/// A found part is unknown until the player identifies it; until then it counts as new.
	/// </summary>
	public bool identified;
	public List<Perk> rolledPerks = new List<Perk>();

	[NonSerialized]
	private PartInfo cachedInfo;

	public PartInfo Info
	{
		get
		{
			if (cachedInfo == null)
			{
				cachedInfo = PartsConfig.GetInstance().GetInfo(infoId);
			}
			return cachedInfo;
		}
	}

	/// <summary>
	/// Rolls the perks of the part's perk set for its rarity and adds the part's legendary perks.
	/// An unknown id gives an instance without perks, whose Info is null.
	/// </summary>
	public static PartInstance NewInstance(string infoId, int level = 1)
	{
		PartInstance part = new PartInstance() { infoId = infoId, level = level };
		PartInfo info = part.Info;
		if (info == null)
		{
			return part;
		}

		PartPerksConfig perksConfig = PartPerksConfig.GetInstance();
		if (perksConfig != null && !string.IsNullOrEmpty(info.perkSetID))
		{
			PartPerksConfig.UnrolledPerkSet perkSet = perksConfig.GetPerkSet(info.perkSetID);
			if (perkSet != null)
			{
				part.rolledPerks.AddRange(perkSet.RollPerks(info.rarity));
			}
		}

		if (info.legendaryPerks != null)
		{
			part.rolledPerks.AddRange(info.legendaryPerks);
		}

		return part;
	}

	public float Power()
	{
		return Info == null ? 0f : (float)Progression.PartPower(level, Info.type);
	}

	/// <summary>
	/// Coins for the next level, rounded up.
	/// </summary>
	public Price LevelUpPrice()
	{
		Price price = new Price();
		if (Info != null)
		{
			price.Add(CcyType.Coins, Mathf.CeilToInt((float)Progression.PartLevelupPrice(level, Info.type)));
		}
		return price;
	}

	/// <summary>
	/// Coins for the base cost of the part's next level, without its type's coefficient.
	/// </summary>
	public Price SellPrice()
	{
		Price price = new Price();
		price.Add(CcyType.Coins, Mathf.CeilToInt((float)Progression.BaseLevelupPrice(level)));
		return price;
	}
}

/// <summary>
/// The parts the player owns that are not mounted on the ship.
/// </summary>
[Serializable]
public class PlayerParts
{
	public List<PartInstance> parts = new List<PartInstance>();

	public bool HasNew
	{
		get { return parts.Exists(x => !x.identified); }
	}

	public bool HasNewInType(PartType type)
	{
		return parts.Exists(x => !x.identified && x.Info != null && x.Info.type == type);
	}

	/// <summary>
	/// A null part, or one already held, is ignored.
	/// </summary>
	public void Add(PartInstance part)
	{
		if (part == null || parts.Contains(part))
		{
			return;
		}
		parts.Add(part);

		EventBus bus = EventBus.Instance;
		if (bus != null)
		{
			bus.PartAdded(part);
		}
	}

	public void Remove(PartInstance part)
	{
		parts.Remove(part);
	}

	/// <summary>
	/// 0 when no part of the type is held.
	/// </summary>
	public int HighestLevel(PartType type)
	{
		int highest = 0;
		foreach (PartInstance part in parts)
		{
			if (part.Info != null && part.Info.type == type && part.level > highest)
			{
				highest = part.level;
			}
		}
		return highest;
	}
}
