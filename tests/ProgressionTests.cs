using UnityEngine;
using Xunit;

public class ProgressionTests
{
    public ProgressionTests()
    {
        ProgressionConfig.ChangeProgression(ScriptableObject.CreateInstance<ProgressionConfig>());
    }

    [Fact]
    public void BaseExponentStartsAtZeroAndGrowsByTheBase()
    {
        Assert.Equal(0.0, Progression.BaseExponent(0), 9);
        Assert.Equal(1.0, Progression.BaseExponent(1), 9);
        Assert.Equal(2.04, Progression.BaseExponent(2), 9);
    }

    [Fact]
    public void PartPowerAndPriceFollowTheirTypeCoefficients()
    {
        double level = 2.03 * 2;
        Assert.Equal(15 * 2.04, Progression.PartPower(level, PartType.Attack), 6);
        Assert.Equal(200 * 2.04, Progression.PartPower(level, PartType.Armor), 6);
        double baseCost = 2.04 * 1.065 * 1.065;
        Assert.Equal(5 * 0.8 * baseCost, Progression.PartLevelupPrice(level, PartType.Attack), 6);
        Assert.Equal(5 * 1.2 * baseCost, Progression.PartLevelupPrice(level, PartType.Skill), 6);
    }

    [Fact]
    public void BossXpGrowsWithTheLevelAndIsMultipliedOnANewLevel()
    {
        Assert.Equal(4800 + 3 * 200, Progression.BosssKillXp(3, false));
        Assert.Equal((4800 + 3 * 200) * 5, Progression.BosssKillXp(3, true));
        Assert.Equal(50600, Progression.XpForLevelUp(1));
        Assert.Equal(30, Progression.PrestigeItemPrice(20, 1));
    }
}
