using System;
using System.Collections.Generic;
using System.Globalization;
using Torrobex.Game;
using UnityEngine;

/// <summary>
/// A chest the player holds. A locked chest waits in the stash until its opening timer has run
/// (openTime seconds from the start, less any speed-up); then it is unlocked and can be opened.
/// </summary>
[Serializable]
public class PlayerChest : ISerializationCallbackReceiver
{
	/// <summary>
	/// None is a chest without a lock, opened where it is found; Unlocked is a locked chest whose
	/// opening has ended.
	/// </summary>
	public enum LockType
	{
		None,
		Locked,
		Unlocked,
	}

	/// <summary>
	/// Gems asked per hour of opening time left when the player finishes a chest at once.
	/// </summary>
	const float gemsPerHour = 6f;

	public string tierId;
	public LockType lockType;
	public ActorType spawnerActorType;
	/// <summary>
	/// Seconds the opening takes; set from the tier when the chest is made.
	/// </summary>
	public float openTime;
	public bool openStarted;
	[NonSerialized] public DateTime openStartTime;
	public string openStartTimeStr;
	public bool speedupDone;
	public float speedupSeconds;

	public ChestTierInfo TierInfo
	{
		get { return ChestTiersConfig.GetInstance().GetInfo(tierId); }
	}

	public Sprite Icon
	{
		get { return TierInfo == null ? null : TierInfo.Icon; }
	}

	public bool IsLocked
	{
		get { return lockType == LockType.Locked; }
	}

	public bool IsOpening
	{
		get { return IsLocked && openStarted && TimeLeft > TimeSpan.Zero; }
	}

	/// <summary>
	/// Time until the opening ends; the whole opening time while it has not started, and never
	/// below zero.
	/// </summary>
	public TimeSpan TimeLeft
	{
		get
		{
			double seconds = openTime - speedupSeconds;
			if (openStarted)
			{
				seconds -= (TimeMgr.Now - openStartTime).TotalSeconds;
			}
			return TimeSpan.FromSeconds(Math.Max(0.0, seconds));
		}
	}

	/// <summary>
	/// Gems for the time left, rounded up, and at least one while the chest is locked.
	/// </summary>
	public Price OpenPrice
	{
		get
		{
			Price price = new Price();
			if (IsLocked)
			{
				int gems = Mathf.CeilToInt((float)TimeLeft.TotalHours * gemsPerHour);
				price.Add(CcyType.Gems, Math.Max(1, gems));
			}
			return price;
		}
	}

	/// <summary>
	/// Seconds that one watched ad takes off: GlobalConfig's adChestSpeedup as seconds, or as a part
	/// of the opening time.
	/// </summary>
	public float SpeedupTime()
	{
		GlobalConfig config = GlobalConfig.GetInstance();
		return config.adChestSpeedupAbsolute ? config.adChestSpeedup : openTime * config.adChestSpeedup;
	}

	/// <summary>
	/// One speed-up per chest.
	/// </summary>
	public void Speedup()
	{
		if (speedupDone)
		{
			return;
		}
		speedupSeconds += SpeedupTime();
		speedupDone = true;
	}

	/// <summary>
	/// A roll of the tier's reward preset for the actor that dropped the chest, plus the tier's
	/// coins: its gold multiplier times one critter's coin loot on the next level.
	/// </summary>
	public Reward GenerateReward()
	{
		ChestTierInfo tier = TierInfo;
		if (tier == null)
		{
			return new Reward();
		}

		Reward reward = tier.RewardPreset == null ? new Reward() : tier.RewardPreset.GenerateReward(spawnerActorType);
		if (tier.GoldMultiplier > 0f)
		{
			double loot = Progression.CritterCoinsLoot(PlayerData.Instance.GetCurrentGameLevel() + 1);
			// Added as a price, so the coins fold into the preset's coin entry.
			Price coins = new Price();
			coins.Add(CcyType.Coins, Mathf.FloorToInt(tier.GoldMultiplier * (float)loot));
			reward.currency.Add(coins);
		}
		return reward;
	}

	public void StartOpening()
	{
		openStarted = true;
		openStartTime = TimeMgr.Now;
	}

	public void OnBeforeSerialize()
	{
		openStartTimeStr = openStartTime.ToString(CultureInfo.InvariantCulture);
	}

	public void OnAfterDeserialize()
	{
		DateTime.TryParse(openStartTimeStr, CultureInfo.InvariantCulture, DateTimeStyles.None, out openStartTime);
	}
}

/// <summary>
/// One place in the chest stash. A locked slot is bought before it can hold a chest.
/// </summary>
[Serializable]
public class ChestStashSlot : ISerializationCallbackReceiver
{
	public bool locked;
	public PlayerChest chest;

	public bool empty
	{
		get { return chest == null; }
	}

	public void RemoveChest()
	{
		chest = null;
	}

	public void Unlock()
	{
		if (!locked)
		{
			return;
		}
		locked = false;

		EventBus bus = EventBus.Instance;
		if (bus != null)
		{
			bus.StashSlotUnlocked(this);
		}
	}

	public void OnBeforeSerialize()
	{
	}

	public void OnAfterDeserialize()
	{
		// The serializer fills an empty chest field with a blank chest; that means no chest.
		if (chest != null && string.IsNullOrEmpty(chest.tierId))
		{
			chest = null;
		}
	}
}

/// <summary>
/// The chest stash. Locked chests open one at a time, in slot order: Update starts the next one
/// when none is opening and unlocks a chest whose timer has run.
/// </summary>
[Serializable]
public class PlayerChests
{
	/// <summary>
	/// Slots open to a new player, and all slots including those to buy.
	/// </summary>
	const int startSlots = 2;
	const int maxSlots = 4;
	/// <summary>
	/// Gems for the first bought slot; each further slot costs this much more.
	/// </summary>
	const int slotPriceGems = 50;

	public List<ChestStashSlot> slots = new List<ChestStashSlot>();

	public PlayerChests()
	{
		for (int i = 0; i < maxSlots; i++)
		{
			slots.Add(new ChestStashSlot() { locked = i >= startSlots });
		}
	}

	public bool HasFreeSlot
	{
		get { return slots.Exists(x => !x.locked && x.empty); }
	}

	/// <summary>
	/// True while a chest in the stash is ready to open.
	/// </summary>
	public bool HasNew
	{
		get { return slots.Exists(x => !x.empty && !x.chest.IsLocked); }
	}

	/// <summary>
	/// Puts the chest in the first free slot; false when there is none.
	/// </summary>
	public bool AddChest(PlayerChest chest)
	{
		ChestStashSlot slot = slots.Find(x => !x.locked && x.empty);
		if (slot == null || chest == null)
		{
			return false;
		}
		slot.chest = chest;
		return true;
	}

	public bool CanExpand()
	{
		return GetFirstLockedSlot() != null;
	}

	public ChestStashSlot GetFirstLockedSlot()
	{
		return slots.Find(x => x.locked);
	}

	/// <summary>
	/// The gems for the next slot to buy; an empty price once every slot is open.
	/// </summary>
	public Price GetNextSlotPrice()
	{
		Price price = new Price();
		if (CanExpand())
		{
			int bought = slots.FindAll(x => !x.locked).Count - startSlots;
			price.Add(CcyType.Gems, slotPriceGems * (bought + 1));
		}
		return price;
	}

	public void Update()
	{
		bool opening = false;
		foreach (ChestStashSlot slot in slots)
		{
			if (slot.empty || !slot.chest.IsLocked || !slot.chest.openStarted)
			{
				continue;
			}
			if (slot.chest.TimeLeft > TimeSpan.Zero)
			{
				opening = true;
			}
			else
			{
				slot.chest.lockType = PlayerChest.LockType.Unlocked;
			}
		}

		if (opening)
		{
			return;
		}

		ChestStashSlot next = slots.Find(x => !x.empty && x.chest.IsLocked && !x.chest.openStarted);
		if (next == null)
		{
			return;
		}
		next.chest.StartOpening();

		EventBus bus = EventBus.Instance;
		if (bus != null)
		{
			bus.StashChestStartOpen(next.chest);
		}
	}

	/// <summary>
	/// Empties every slot; bought slots stay open.
	/// </summary>
	public void Reset()
	{
		foreach (ChestStashSlot slot in slots)
		{
			slot.RemoveChest();
		}
	}

	public List<PlayerChest> CollectOpeningChests()
	{
		List<PlayerChest> opening = new List<PlayerChest>();
		foreach (ChestStashSlot slot in slots)
		{
			if (!slot.empty && slot.chest.IsOpening)
			{
				opening.Add(slot.chest);
			}
		}
		return opening;
	}
}
