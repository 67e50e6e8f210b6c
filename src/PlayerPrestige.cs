using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The player's prestige items (one per configured item, level 0 until bought) and the milestones
/// of the current adventure. Like the crew deck, both follow the config after loading.
/// </summary>
[Serializable]
public class PlayerPrestige : ISerializationCallbackReceiver
{
	/// <summary>
	/// A configured milestone, found by its level, and whether this adventure has reached it.
	/// </summary>
	[Serializable]
	public class MilestoneInstance
	{
		public int level;
		public bool receivedByPlayer;
		public bool seenByPlayer = true;

		public PrestigeConfig.Milestone Info
		{
			get
			{
				PrestigeConfig config = PrestigeConfig.GetInstance();
				if (config == null || config.milestones == null)
				{
					return null;
				}
				return config.milestones.Find(x => x.level == level);
			}
		}
	}

	public List<PrestigeItem> items = new List<PrestigeItem>();
	public List<MilestoneInstance> milestones = new List<MilestoneInstance>();

	public PlayerPrestige()
	{
		SyncWithConfig();
	}

	public bool HasNew
	{
		get { return milestones.Exists(x => !x.seenByPlayer); }
	}

	public PrestigeItem GetItem(PrestigeItemInfo info)
	{
		if (info == null)
		{
			return null;
		}
		return items.Find(x => x.itemId == info.id);
	}

	/// <summary>
	/// Marks the milestones up to gameLevel received; each newly received one is unseen.
	/// </summary>
	public void UpdateMilestones(int gameLevel)
	{
		foreach (MilestoneInstance milestone in milestones)
		{
			if (!milestone.receivedByPlayer && milestone.level <= gameLevel)
			{
				milestone.receivedByPlayer = true;
				milestone.seenByPlayer = false;
			}
		}
	}

	/// <summary>
	/// A new adventure starts with no milestone received.
	/// </summary>
	public void ResetMilestones()
	{
		foreach (MilestoneInstance milestone in milestones)
		{
			milestone.receivedByPlayer = false;
			milestone.seenByPlayer = true;
		}
	}

	/// <summary>
	/// Appends the perks of bought items that match type, condition and actor type, with the same
	/// wildcards as the other perk sources.
	/// </summary>
	public void GetPerks(List<Perk> perks, Perk.Type type, Perk.Condition condition, ActorType targetType)
	{
		foreach (PrestigeItem item in items)
		{
			if (!item.IsUnlocked() || item.Info == null)
			{
				continue;
			}
			Perk p = item.ItemPerk;
			if ((p.type == type || type == Perk.Type.All) &&
				(p.condition == condition || condition == Perk.Condition.All) &&
				(p.actorType == ActorType.All || p.actorType == targetType))
			{
				perks.Add(p);
			}
		}
	}

	/// <summary>
	/// Drops entries whose id or level is gone from the config and adds entries for new ones.
	/// </summary>
	private void SyncWithConfig()
	{
		PrestigeConfig config = PrestigeConfig.GetInstance();
		if (config == null)
		{
			return;
		}

		if (config.prestigeItems != null)
		{
			items.RemoveAll(x => !config.prestigeItems.Exists(i => i != null && i.id == x.itemId));
			foreach (PrestigeItemInfo info in config.prestigeItems.Where(i => i != null && !items.Exists(x => x.itemId == i.id)))
			{
				items.Add(new PrestigeItem() { itemId = info.id });
			}
		}

		if (config.milestones != null)
		{
			milestones.RemoveAll(x => !config.milestones.Exists(m => m.level == x.level));
			foreach (PrestigeConfig.Milestone info in config.milestones.Where(m => !milestones.Exists(x => x.level == m.level)))
			{
				milestones.Add(new MilestoneInstance() { level = info.level });
			}
		}
	}

	public void OnBeforeSerialize()
	{
	}

	public void OnAfterDeserialize()
	{
		SyncWithConfig();
	}
}
