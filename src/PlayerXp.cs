using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's level and the xp gathered toward the next one. A level-up is shown as a toast,
/// then kept as a pending level-up until the notifications panel hands out its chest.
/// </summary>
[Serializable]
public class PlayerXp
{
	/// <summary>
	/// A level-up waiting in the notifications panel, with the skill that its level unlocked (an
	/// empty skillLineId when none).
	/// </summary>
	[Serializable]
	public class PendingLevelUp
	{
		public string skillLineId;
		public int skillNum;
	}

	public int level = 1;
	public int xp;
	/// <summary>
	/// Set when a level-up happens where its toast cannot show; the level shows it later.
	/// </summary>
	public bool pendingLevelupToast;
	public List<PendingLevelUp> pendingLevelUps = new List<PendingLevelUp>();

	public int PendingLevelUpCount
	{
		get { return pendingLevelUps.Count; }
	}

	/// <summary>
	/// Several levels can be gained at once; each raises its own level-up. A zero position lets the
	/// flying xp start at the ship.
	/// </summary>
	public void GainXp(int amount, Vector3 position = default(Vector3))
	{
		if (amount <= 0)
		{
			return;
		}

		xp += amount;

		EventBus bus = EventBus.Instance;
		if (bus != null)
		{
			bus.PlayerXpGained(amount, position);
		}

		int needed = Progression.XpForLevelUp(level);
		while (needed > 0 && xp >= needed)
		{
			xp -= needed;
			level++;
			LevelUp();
			needed = Progression.XpForLevelUp(level);
		}
	}

	void LevelUp()
	{
		EventBus bus = EventBus.Instance;
		if (bus == null)
		{
			return;
		}

		SkillLinesConfig config = SkillLinesConfig.GetInstance();
		if (config != null)
		{
			foreach (SkillLineInfo line in config.configs)
			{
				if (line == null)
				{
					continue;
				}
				for (int i = 0; i < line.entries.Count; i++)
				{
					if (line.entries[i].unlockLevel == level)
					{
						PlayerData.Instance.skills.EnableSkill(line.id);
						bus.SkillUnlocked(line.id, i);
					}
				}
			}
		}

		bus.PlayerLevelUp();
	}

	/// <summary>
	/// Keeps a level-up for the notifications panel, with the first skill that levelNum unlocks.
	/// </summary>
	public void AddPendingLevelup(int levelNum)
	{
		PendingLevelUp pending = new PendingLevelUp();

		SkillLinesConfig config = SkillLinesConfig.GetInstance();
		if (config != null)
		{
			foreach (SkillLineInfo line in config.configs)
			{
				if (line == null)
				{
					continue;
				}
				int skillNum = line.entries.FindIndex(x => x.unlockLevel == levelNum);
				if (skillNum >= 0)
				{
					pending.skillLineId = line.id;
					pending.skillNum = skillNum;
					break;
				}
			}
		}

		pendingLevelUps.Add(pending);
	}

	/// <summary>
	/// Takes the oldest pending level-up; with none, an empty one.
	/// </summary>
	public PendingLevelUp ConsumeLevelup()
	{
		if (pendingLevelUps.Count == 0)
		{
			return new PendingLevelUp();
		}
		PendingLevelUp pending = pendingLevelUps[0];
		pendingLevelUps.RemoveAt(0);
		return pending;
	}

	/// <summary>
	/// Gives exactly the xp still missing for the next level.
	/// </summary>
	public void CheatForceLevelup()
	{
		GainXp(Progression.XpForLevelUp(level) - xp);
	}
}
