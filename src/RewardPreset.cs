/*
 * Describes a reward table and rolls concrete rewards from it. GenerateReward picks the currency
 * source by actor type. It then rolls a part, consumables and, once the crew feature is unlocked,
 * contracts, each drawing rarities from weighted sets and ids from the game's configs. The
 * Estimate properties give ranges for display without rolling.
 */
using Torrobex.Game;
using System;
using UnityEngine;

[Serializable]
public class ValWeightRarity : ValWeight<Rarity> {}

[Serializable]
public class ValWeightSetRarity
{
    [SerializeField]
    private ValWeightRarity[] set;

    public bool IsEmpty
    {
        get
        {
            // Empty when there are no entries or every weight is zero.
            return set.Length == 0 || !Array.Exists(set, x => x.weight != 0);
        }
    }

    public Rarity GetRandom()
    {
        return set.GetRandom();
    }
}

[Serializable]
public class RewardPreset
{
    [SerializeField, Range(0, 1f)]
    private float coinChance;
    [SerializeField]
    private MinMax coins;

    [SerializeField, Range(0, 1f)]
    private float gemChance;
    [SerializeField]
    private MinMax gems;

    [Range(0, 1f), SerializeField]
    private float crownChance;
    [SerializeField]
    private MinMax crowns;

    [SerializeField, Range(0, 1f)]
    private float partChance;
    [SerializeField]
    private ValWeightSetRarity parts;

    [SerializeField, Range(0, 1f)]
    private float consumableChance;
    [SerializeField]
    private MinMax consumablesCount;
    [SerializeField]
    private ValWeightSetRarity consumablesRarity;

    [SerializeField]
    private MinMax crewTypesCount;

    [SerializeField]
    private MinMax contractsCount;
    [SerializeField]
    private ValWeightSetRarity contractsRarity;

    /// <summary>
    /// These ranges ignore the chance value itself; any chance above zero shows the full range.
    /// </summary>
    public MinMax EstimateGold {  get { return coinChance > 0 ? coins : new MinMax(0, 0); } }
    public MinMax EstimateGems { get { return gemChance > 0 ? gems : new MinMax(0, 0); } }
    public MinMax EstimateCrown { get { return crownChance > 0 ? crowns : new MinMax(0,0);  } }

    public MinMax EstimateContracts
    {
        get
        {
            // Mirrors the nested loops in GenerateReward: crew types 1..2 and contracts 2..3 per
            // type give 2..6; skipped types make real counts lower.
            return new MinMax(crewTypesCount.min * contractsCount.min, crewTypesCount.max * contractsCount.max);
        }
    }

    public Reward GenerateReward(ActorType actorType = ActorType.Player)
    {
        var reward = new Reward();

        // Critters and bosses get coins from Progression only and ignore the preset's currency
        // chances.
        switch(actorType)
        {
            case ActorType.Critter: GenerateCritterCurrency(reward); break;
            case ActorType.Boss: GenerateBossCurrency(reward); break;
            default: GeneratePresetCurrency(reward); break;
        }
        

        // Each roll compares Random.value with its chance, so a chance of 0 never passes.
        if(parts != null && UnityEngine.Random.value < partChance)
        {
            var gameLevel = PlayerData.Instance.GetCurrentGameLevel();
            var partInfo = PartsConfig.GetInstance().GetRandomInfo(parts.GetRandom(), gameLevel);
            if(partInfo != null)
            {
                // The base level is the higher of the best owned and the best equipped part of
                // that type.
                var partLevel = Math.Max(PlayerData.Instance.parts.HighestLevel(partInfo.type), PlayerData.Instance.ship.shipBase.HighestEquippedLevel(partInfo.type));
                var maxLevelShift = GlobalConfig.GetInstance().newPartLevelShift;
                // Integer Range excludes the max, so a shift of 2 adds 0 or 1: a base of 4 yields
                // 4 or 5.
                partLevel += UnityEngine.Random.Range(0, maxLevelShift);
                // This only raises levels below 1 to 1, because the upper bound is the value
                // itself.
                partLevel = Mathf.Clamp(partLevel, 1, partLevel);

                reward.part = PartInstance.NewInstance(partInfo.id, partLevel);
            }
        }

        if(consumablesRarity != null && consumablesCount != null && UnityEngine.Random.value < consumableChance)
        {
            var count = consumablesCount.GetRandom();
            // Rarity is redrawn for each item; null lookups are skipped, so fewer than count ids
            // may be added, and repeats are possible.
            for(int c = 0; c < count; c++)
            {
                var info = ConsumablesConfig.GetInstance().GetRandomForRarity(consumablesRarity.GetRandom());
                if(info != null)
                {
                    reward.consumables.Add(info.id);
                }
            }
        }

        bool crewUnlocked = PlayerData.Instance.IsFeatureUnlocked(PlayerFeature.Crew);
        if(contractsRarity != null && contractsCount != null && crewTypesCount != null)
        {
            // Contracts have no chance roll; they depend only on the crew unlock.
            if(crewUnlocked)
            {
                var crewCount = crewTypesCount.GetRandom();
                for(int t = 0; t < crewCount; t++)
                {
                    var info = CrewConfig.GetInstance().GetRandomForRarity(contractsRarity.GetRandom());
                    if(info == null)
                    {
                        continue;
                    }

                    // Each chosen crew type adds its id count times, e.g. counts 3 and 1 over two
                    // types give four ids.
                    var count = contractsCount.GetRandom();
                    for(int c = 0; c < count; c++)
                    {
                        reward.contracts.Add(info.id);
                    }
                }
            }
        }

        return reward;
    }

    private void GeneratePresetCurrency(Reward reward)
    {
        if(reward == null)
        {
            return;
        }

        if(coins != null && UnityEngine.Random.value < coinChance)
        {
            // Appends straight to Amounts, so a zero roll stays as an entry instead of being
            // dropped as Price.Add does.
            reward.currency.Amounts.Add(new CcyAmount() { type = CcyType.Coins, amount = coins.GetRandom() });
        }

        if(gems != null && UnityEngine.Random.value < gemChance)
        {
            reward.currency.Amounts.Add(new CcyAmount() { type = CcyType.Gems, amount = gems.GetRandom() });
        }

        if(crowns != null && UnityEngine.Random.value < crownChance)
        {
            reward.currency.Amounts.Add(new CcyAmount() { type = CcyType.Crowns, amount = crowns.GetRandom() });
        }
    }

    private void GenerateCritterCurrency(Reward reward)
    {
        if(reward == null)
        {
            return;
        }

        // Coins come from the Progression formula at one above the current game level, floored to
        // an int.
        var coinAmount = (int)Math.Floor(Progression.CritterCoinsLoot(PlayerData.Instance.GetCurrentGameLevel() + 1));
        reward.currency.Amounts.Add(new CcyAmount() { type = CcyType.Coins, amount = coinAmount });
    }

    private void GenerateBossCurrency(Reward reward)
    {
        if(reward == null)
        {
            return;
        }

        var coinAmount = (int)Math.Floor(Progression.BossCoinsLoot(PlayerData.Instance.GetCurrentGameLevel() + 1));
        reward.currency.Amounts.Add(new CcyAmount() { type = CcyType.Coins, amount = coinAmount });
    }

}
