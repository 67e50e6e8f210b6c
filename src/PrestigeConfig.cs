/*
 * Configures prestige: which resources are cleared, level milestones that set a multiplier, and
 * the catalogue of prestige item assets. PrestigeItem is the per-player saved state, an id plus a
 * level. It looks up its definition through the singleton, prices its next upgrade in crowns, and
 * turns its level into a perk value through Progression formulas.
 */
using Torrobex;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(fileName = "Assets/Resources/Data/Common/PrestigeConfig", menuName = "Holy Ship Configs/Prestige Config")]
[Serializable]
public class PrestigeConfig : ScriptableObject
{
    [Serializable]
    public class Milestone
    {
        public int level;
        public float multiplier;
    }

    [NonSerialized]
    private static PrestigeConfig instance;

    public static PrestigeConfig GetInstance()
    {
        // Loads on the first call and caches the asset in the same expression.
        return instance ?? (instance = Resources.Load<PrestigeConfig>("Data/Common/PrestigeConfig"));
    }

    /// <summary>
    /// The sorted copy is built on first use and then reused, so later edits to milestones are
    /// ignored unless the copy is empty. It is NonSerialized, so it is never saved with the asset.
    /// </summary>
    private List<Milestone> Sorted
    {
        get
        {
            if (sorted == null || sorted.Count == 0)
            {
                sorted = milestones.OrderBy(x => x.level).ToList();
            }

            return sorted;
        }
    }

    public int minPrestigeFloor;

    public string prestigeLevelLoc = "Gameplay/level_num_title";

    public bool clearCoins;
    public bool clearGems;
    public bool clearParts;
    public bool clearChests;
    public bool clearCrew;
    public List<Milestone> milestones;

    public PrestigeDirector prestigeObject;
    public ChestTierInfo prestigeChest;

    [NonSerialized]
    private List<Milestone> sorted;

    public List<PrestigeItemInfo> prestigeItems;

    public PrestigeItemInfo GetInfo(string infoId)
    {
        return prestigeItems.Find(x => x.id == infoId);
    }

    public List<List<PrestigeItemInfo>> GetPrestigeGroups()
    {
        // Groups items by unlockLevel in ascending order. Unlock levels 1, 3, 1 for items a, b, c
        // give [[a, c], [b]].
        return prestigeItems.OrderBy(x => x.unlockLevel).GroupBy(x => x.unlockLevel).Select(x => x.ToList()).ToList();
    }

    public List<PrestigeItemInfo> GetPrestigeItems(Perk.Type type)
    {
        return prestigeItems.Where(x => x.perkType == type).ToList();
    }

    /// <summary>
    /// Returns the multiplier of the highest milestone whose level is at or below the given level,
    /// or 1 below every milestone. With milestones (5, 2) and (10, 3), level 4 gives 1, level 7
    /// gives 2 and level 10 gives 3.
    /// </summary>
    public float GetMultiplier(int level)
    {
        float multiplier = 1;
        foreach(var milestone in Sorted)
        {
            if (level >= milestone.level)
            {
                multiplier = milestone.multiplier;
            }
            else
            {
                // Stopping at the first higher milestone relies on Sorted being in ascending level
                // order.
                break;
            }
        }
        return multiplier;
    }
}

[Serializable]
public class PrestigeItem
{
    [SerializeField]
    public string itemId;
    [SerializeField]
    public int level;
    /// <summary>
    /// Private with no SerializeField, so Unity does not save it with the item's id and level.
    /// </summary>
    private Perk cachedPerk;

    public PrestigeItemInfo Info
    {
        get { return PrestigeConfig.GetInstance().GetInfo(itemId); }
    }

    /// <summary>
    /// The perk is created once, and its type is taken from Info only at that time. Its value is
    /// refreshed on every read, so level changes show up right away.
    /// </summary>
    public Perk ItemPerk
    {
        get
        {
            if(cachedPerk == null)
            {
                cachedPerk = new Perk();
                cachedPerk.absolute = false;
                cachedPerk.condition = Perk.Condition.Always;
                cachedPerk.type = Info.perkType;
                cachedPerk.specialUIDisplay = false;
            }
            cachedPerk.value = GetEffect();
            return cachedPerk;
        }
    }

    public bool IsUnlocked()
    {
        // Level 0 means locked.
        return level > 0;
    }

    public Price GetPrice()
    {
        Price price = new Price();
        CcyAmount amount = new CcyAmount();
        amount.type = CcyType.Crowns;
        // The price is derived from the item's base cost and its current level.
        amount.amount = Progression.PrestigeItemPrice(Info.baseCost, level);
        price.Add(amount);
        return price;
    }

    public void Upgrade()
    {
        // At max level the call returns without changing the level or raising an event.
        if (IsMaxLevel())
        {
            return;
        }
        level++;
        // The event carries the new level.
        EventBus.Instance.PrestigeItemUpgrade(itemId, level);
    }

    public bool IsMaxLevel()
    {
        // A maxLevel of -1 means there is no cap.
        return Info.maxLevel != -1 && level >= Info.maxLevel;
    }

    public float GetEffect()
    {
        // The effect uses one level less, and level 0 also uses 0. At level 3, GetEffect passes 2
        // and GetNextEffect passes 3, which is the effect after one more upgrade.
        int reducedLvl = (level == 0 ? 0 : level - 1);
        return Progression.PrestigeItemEffect(Info.baseEffect, reducedLvl);
    }

    public float GetNextEffect()
    {
        return Progression.PrestigeItemEffect(Info.baseEffect, level);
    }
}

[CreateAssetMenu(fileName = "Assets/Resources/Data/PrestigeItems/new Item", menuName = "Holy Ship Configs/PrestigeItemInfo")]
[Serializable]
public class PrestigeItemInfo : ScriptableObject
{
    public string id;
    public string analyticsId;
    public Sprite icon;
    public string locTitle;
    public int baseCost;
    public int unlockLevel;
    public float baseEffect;
    public Perk.Type perkType;
    public int maxLevel = -1;
}
