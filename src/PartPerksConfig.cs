/*
 * Holds named sets of perk templates, each with a value range, as a Resources singleton. A set is
 * found by id, then RollPerks picks distinct templates at random. How many it picks comes from
 * PartsConfig's per-rarity perk count. Each picked template is turned into a new Perk with a
 * freshly rolled value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(fileName = "Assets/Resources/Data/Common/PartPerksConfig", menuName = "Holy Ship Configs/Part Perks Config")]
[Serializable]
public class PartPerksConfig : ScriptableObject
{
    [Serializable]
    public class UnrolledPerk
    {
        public Perk RollPerk()
        {
            // Builds a fresh Perk, so the rolled value lands on the copy and the template asset is
            // left unchanged. Reference fields such as buffConfig, spawnPrefab and spawnChest
            // still point at the same objects as the template.
            Perk res = new Perk();
            res.type = perk.type;
            res.condition = perk.condition;
            res.actorType = perk.actorType;
            res.buffCondition = perk.buffCondition;
            res.absolute = perk.absolute;
            res.specialUIDisplay = perk.specialUIDisplay;
            res.buffConfig = perk.buffConfig;
            res.overrideDuration = perk.overrideDuration;
            res.activationChance = perk.activationChance;
            res.spawnPrefab = perk.spawnPrefab;
            res.spawnChest = perk.spawnChest;
            res.overrideLoc = perk.overrideLoc;
            // The float Random.Range can return either bound. Math.Round to 2 places uses banker's
            // rounding by default, so a roll of 1.2345 becomes 1.23.
            res.value = (float)Math.Round(UnityEngine.Random.Range(minValue, maxValue), 2);

            return res;
        }

        public Perk perk;

        public float minValue;
        public float maxValue;
    }


    [Serializable]
    public class UnrolledPerkSet
    {
        public List<Perk> RollPerks(Rarity rarity)
        {
            List<Perk> perks = new List<Perk>();

            // How many perks do we want to generate?

            int perkCount = PartsConfig.GetInstance().RarityPerkCount(rarity);

            // Create potential indices for our perk lists
            List<int> idxList = Enumerable.Range(0, unrolledPerks.Count).ToList();
            // Shuffle it
            idxList.Shuffle();

            // Grab the first 'perkCount' of these
            for (int i = 0; i < perkCount; i++)
            {
                // Stops early when perkCount exceeds the number of templates. A count of 3 with 2
                // templates gives 2 perks.
                if (unrolledPerks.Count <= i)
                {
                    break;
                }
                perks.Add(unrolledPerks[idxList[i]].RollPerk());
            }

            return perks;
        }
        public List<UnrolledPerk> unrolledPerks;

        public string setID;
    };

    public List<UnrolledPerkSet> unrolledPerkSets;

    public static PartPerksConfig GetInstance()
    {
        if (instance == null)
            instance = Resources.Load<PartPerksConfig>("Data/Common/PartPerksConfig");

        return instance;
    }

    public UnrolledPerkSet GetPerkSet(string setID)
    {
        // Returns the first set with a matching id, or null if none matches.
        return unrolledPerkSets.Find(x => x.setID == setID);
    }

    private static PartPerksConfig instance = null;
}
