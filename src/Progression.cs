/*
 * Static formulas for numeric growth: part power and upgrade cost, enemy HP, damage and coin
 * drops, XP rewards and thresholds, and prestige item cost and effect. Every method reads the
 * current ProgressionConfig on each call. Most methods build on BaseExponent, a geometric-series
 * curve, scaled by per-type coefficients and, for enemies, by a further difficulty power of the
 * level.
 */
using System;

public static class Progression
{
    /// <summary>
    /// Returns (b^x - 1) / (b - 1) with b = baseExponent, which for whole x equals 1 + b + ... +
    /// b^(x-1); e.g. b = 2 and x = 3 give 7, and x = 0 gives 0. b must differ from 1, where the
    /// division is 0/0.
    /// </summary>
    public static double BaseExponent(double x)
    {
        ProgressionConfig progressionConfig = ProgressionConfig.GetInstance();
        return (Math.Pow(progressionConfig.baseExponent, x) - 1.0) / (progressionConfig.baseExponent - 1.0);
    }

    public static double PartPower(double partLevel, PartType type)
    {
        ProgressionConfig progressionConfig = ProgressionConfig.GetInstance();

        // A part type other than Attack, Skill or Armor keeps the neutral coefficient 1.0, here
        // and in PartLevelupPrice.
        double typeBase = 1.0;
        switch (type)
        {
            case PartType.Attack: typeBase = progressionConfig.partAttackBaseCoeff; break;
            case PartType.Skill: typeBase = progressionConfig.partSkillBaseCoeff; break;
            case PartType.Armor: typeBase = progressionConfig.partArmorBaseCoeff; break;
        }

        // Part levels are divided by floorToLevel, so with floorToLevel = 10, level 25 enters the
        // curve as 2.5 and the result grows smoothly rather than in steps.
        double baseLevel = partLevel / progressionConfig.floorToLevel;
        return typeBase * BaseExponent(baseLevel);
    }

    public static double CritterMaxHP(double critterLevel)
    {
        ProgressionConfig progressionConfig = ProgressionConfig.GetInstance();
        // Enemy stats add a second exponential factor, defaultDifficulty^level, on top of the
        // shared curve; the four enemy formulas differ only in their coefficient.
        return progressionConfig.critterLifeCoeff * BaseExponent(critterLevel) * Math.Pow(progressionConfig.defaultDifficulty, critterLevel);
    }

    public static double BossMaxHP(double bossLevel)
    {
        ProgressionConfig progressionConfig = ProgressionConfig.GetInstance();
        return progressionConfig.bossLifeCoeff * BaseExponent(bossLevel) * Math.Pow(progressionConfig.defaultDifficulty, bossLevel);
    }

    public static double CritterBaseDamage(double critterLevel)
    {
        ProgressionConfig progressionConfig = ProgressionConfig.GetInstance();
        return progressionConfig.critterDamageCoeff * BaseExponent(critterLevel) * Math.Pow(progressionConfig.defaultDifficulty, critterLevel);
    }

    public static double BossBaseDamage(double bossLevel)
    {
        ProgressionConfig progressionConfig = ProgressionConfig.GetInstance();
        return progressionConfig.bossDamageCoeff * BaseExponent(bossLevel) * Math.Pow(progressionConfig.defaultDifficulty, bossLevel);
    }

    public static double BaseLevelupPrice(double partLevel)
    {
        ProgressionConfig progressionConfig = ProgressionConfig.GetInstance();
        double baseLevel = partLevel / progressionConfig.floorToLevel;
        // The cost multiplies the curve by costExponent^baseLevel; e.g. a curve value of 7 with
        // costExponent 1.5 at baseLevel 3 gives 7 × 3.375 = 23.625.
        return BaseExponent(baseLevel) * Math.Pow(progressionConfig.costExponent, baseLevel);
    }

    public static double PartLevelupPrice(double partLevel, PartType type)
    {
        ProgressionConfig progressionConfig = ProgressionConfig.GetInstance();
        double costBase = BaseLevelupPrice(partLevel);

        double typeCoeff = 1.0;
        switch (type)
        { 
            case PartType.Attack: typeCoeff = progressionConfig.partAttackCostCoeff; break;
            case PartType.Skill: typeCoeff = progressionConfig.partSkillCostCoeff; break;
            case PartType.Armor: typeCoeff = progressionConfig.partArmorCostCoeff; break;
        }

        return progressionConfig.basePartCostCoeff * typeCoeff * costBase;
    }

    public static double CritterCoinsLoot(double critterLevel)
    {
        ProgressionConfig progressionConfig = ProgressionConfig.GetInstance();
        return progressionConfig.critterCoinsCoeff * BaseExponent(critterLevel);
    }

    public static double BossCoinsLoot(double bossLevel)
    {
        ProgressionConfig progressionConfig = ProgressionConfig.GetInstance();
        return progressionConfig.bossCoinsCoeff * BaseExponent(bossLevel);
    }

    public static int CritterKillXp()
    {
        ProgressionConfig progressionConfig = ProgressionConfig.GetInstance();
        return progressionConfig.critterKillXp;
    }

    public static int BossKillXp(int gameLevel, bool newLevel)
    {
        ProgressionConfig progressionConfig = ProgressionConfig.GetInstance();
        int killXp = progressionConfig.bossKillXp;
        // E.g. bossKillXp 10 with bonus 2 at game level 5 gives 20, and a first clear with
        // multiplier 3 turns that into 60.
        killXp += gameLevel * progressionConfig.bossKillXpFloorBonus;

        if (newLevel)
        {
            killXp *= progressionConfig.bossKillXpHighestFloorMult;
        }

        return killXp;
    }

    public static int XpForLevelUp(int currentLevel)
    {
        ProgressionConfig progressionConfig = ProgressionConfig.GetInstance();
        double xp = progressionConfig.xpExponentCoeff * Math.Pow(progressionConfig.xpExponentBase, currentLevel);
        // Flooring drops the fractional part, so a computed requirement of 12.9 becomes 12.
        return (int)Math.Floor(xp);
    }

    public static int PrestigeItemPrice(int baseCost, int currentLevel)
    {
        ProgressionConfig progressionConfig = ProgressionConfig.GetInstance();
        double costOfNextLevel = baseCost * Math.Pow(progressionConfig.prestigeItemCostExponent, currentLevel);
        return (int)Math.Floor(costOfNextLevel);
    }

    public static float PrestigeItemEffect(float baseEffect, int currentLevel)
    {
        ProgressionConfig progressionConfig = ProgressionConfig.GetInstance();
        
        return (float)(baseEffect * Math.Pow(progressionConfig.prestigeItemEffectExponent, currentLevel));
    }

    public static double StoreCoinsLoot(int baseCost, double level)
    {
        // Unlike the other loot formulas, the coefficient here is the caller's baseCost rather
        // than a config value.
        return baseCost * BaseExponent(level);
    }
}
