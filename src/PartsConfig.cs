/*
 * Acts as the central catalogue of ship parts, plus per-rarity and per-part-type display data and
 * UI sounds, loaded once from Resources. On first access the part list is checked for duplicate
 * ids, which are only logged as warnings. Lookups scan the lists linearly. Random reward picks
 * filter parts by rarity, optional type, reward flag and game-stage window, then choose one from
 * the filtered list.
 */
using I2.Loc;
using Torrobex;
using Torrobex.Game;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(fileName = "Assets/Resources/Data/Common/PartsConfig", menuName = "Holy Ship Configs/Global Parts Config")]
[Serializable]
public class PartsConfig : ScriptableObject
{
    [Serializable]
    public class RarityConfig
    {
        public Rarity rarity;
        public string loc;
        public int perkCount;
    }

    [Serializable]
    public class PartTypeConfig
    {
        public PartType type;
        public string loc;
        public string powerLoc;
        public Sprite sprite;
        public Sprite powerIcon;
    }

    public List<PartInfo> parts;

    public List<RarityConfig> rarities;

    public List<PartTypeConfig> partTypes;

    public InfoClip equipSound;

    public InfoClip upgradeSound;

    public InfoClip identifySound;

    public InfoClip sellSound;

    public string unknownLoc;

    public string levelLoc;

    public static PartsConfig GetInstance()
    {
        // The first call loads and validates the asset. Later calls return the cached instance.
        return instance ?? InitInstance();
    }

    private static PartsConfig InitInstance()
    {
        instance = Resources.Load<PartsConfig>("Data/Common/PartsConfig");
        // Runs the duplicate-id check once, right after loading.
        instance.CheckData();

        return instance;
    }

    public string RarityLoc(Rarity rarity)
    {
        RarityConfig config = rarities.Find(x => x.rarity == rarity);
        
        return config == null ? null : config.loc;
    }

    /// <summary>
    /// An unknown rarity gives 0, so PartPerksConfig rolls no perks for it.
    /// </summary>
    public int RarityPerkCount(Rarity rarity)
    {
        RarityConfig config = rarities.Find(x => x.rarity == rarity);

        return config == null ? 0 : config.perkCount;
    }

    public Sprite TypeIcon(PartType type)
    {
        PartTypeConfig config = partTypes.Find(x => x.type == type);

        return config == null ? null : config.sprite;
    }

    public Sprite PowerIcon(PartType type)
    {
        PartTypeConfig config = partTypes.Find(x => x.type == type);

        return config == null ? null : config.powerIcon;
    }

    public string TypeLoc(PartType type)
    {
        PartTypeConfig config = partTypes.Find(x => x.type == type);

        // An unknown type gives an empty string, while the icon getters above return null instead.
        return config == null ? string.Empty : I2LocUtil.Get(config.loc);
    }

    public string PowerLoc(PartType type)
    {
        PartTypeConfig config = partTypes.Find(x => x.type == type);

        return config == null ? string.Empty : I2LocUtil.Get(config.powerLoc);
    }

    /// <summary>
    /// Entries are neither removed nor merged. GetInfo still returns the first part with a given
    /// id. Two parts with id "x" produce one warning naming "x".
    /// </summary>
    private void CheckData()
    {
        // Check for duplicates
        List<string> duplicates = parts.GroupBy(x => x.id)
                                 .Where(x => x.Count() > 1)
                                 .Select(x => x.Key)
                                 .ToList();

        foreach (var d in duplicates)
        {
            Log.Warning("Duplicate part ids: " + d);
        }
    }
    
    public PartInfo GetInfo(string infoId)
    {
        return parts.Find(x => x.id == infoId);
    }

    public PartInfo GetRandomInfo(Rarity rarity, int gameStage)
    {
        // The stage window is inclusive at both ends. With min 2 and max 5, stages 2 through 5
        // qualify, and a max of 0 removes the upper limit. The choice among the survivors comes
        // from the list's Random extension.
        List<PartInfo> rarityParts = parts.FindAll(x => (x.rewardIgnore == false) && (x.rarity == rarity) && (gameStage >= x.minGameStage) && (x.maxGameStage == 0 || gameStage <= x.maxGameStage));
        return rarityParts.Random();
    }

    public PartInfo GetRandomInfo(Rarity rarity, PartType type, int gameStage)
    {
        // Same filter as above, with the part type also required to match.
        List<PartInfo> rarityParts = parts.FindAll(x => (x.rewardIgnore == false) && (x.rarity == rarity) && (x.type == type) && (gameStage >= x.minGameStage) && (x.maxGameStage == 0 || gameStage <= x.maxGameStage));
        return rarityParts.Random();
    }

    public List<PartInfo> GetInfoForSlot(string slotNode)
    {
        // Unlike the random picks, this ignores rewardIgnore and the stage window.
        return parts.FindAll(x => x.slotNode == slotNode);
    }

    private static PartsConfig instance = null;
}
