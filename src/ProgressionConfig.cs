/*
 * Holds tuning numbers for game-wide scaling, part powers and costs, enemy stats, XP and prestige.
 * It is a singleton loaded from Resources and can be swapped at run time. Swapping replaces the
 * static instance and, when an EventBus exists, raises ProgressionChanged so that listeners learn
 * of the change.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Assets/Resources/Data/Common/ProgressionConfig", menuName = "Holy Ship Configs/Progression Config")]
public class ProgressionConfig : ScriptableObject
{
    public static ProgressionConfig GetInstance()
    {
        if (instance == null)
            instance = Resources.Load<ProgressionConfig>("Data/Common/ProgressionConfig");

        return instance;
    }

    /// <summary>
    /// After this call GetInstance returns the given config without loading. Passing null makes the
    /// next GetInstance load the asset from Resources again.
    /// </summary>
    public static void ChangeProgression(ProgressionConfig config)
    {
        instance = config;

        EventBus bus = EventBus.Instance;
        // Logs with the config as the context object, so the message can point back to that asset
        // in the editor.
        Debug.LogFormat(config, "<color=green>ProgressionConfig:</color> {0}", config);

        // With no bus, the instance is still swapped but nobody is notified.
        if (bus != null)
        {
            bus.ProgressionChanged();
        }
    }

    [Header("Whole game:")]
    public double baseExponent = 1.04;
    public double costExponent = 1.065;
    public double defaultDifficulty = 1.03;
    public double floorToLevel = 2.03;

    [Header("Parts powers:")]
    public double partAttackBaseCoeff = 15;
    public double partArmorBaseCoeff = 200;
    public double partSkillBaseCoeff = 18;

    [Header("Parts levelup cost:")]
    public double basePartCostCoeff = 5;
    public double partAttackCostCoeff = 0.8;
    public double partArmorCostCoeff = 1;
    public double partSkillCostCoeff = 1.2;

    [Header("Enemies:")]
    public double critterLifeCoeff = 100;
    public double bossLifeCoeff = 300;
    public double critterDamageCoeff = 1;
    public double bossDamageCoeff = 15;
    public double critterCoinsCoeff = 1;
    public double bossCoinsCoeff = 20;

    [Header("XP:")]
    public int critterKillXp = 100;
    public int bossKillXp = 4800;
    public int bossKillXpFloorBonus = 200;
    public int bossKillXpHighestFloorMult = 5;
    public double xpExponentCoeff = 46000;
    public double xpExponentBase = 1.1;

    [Header("Prestige:")]
    public double prestigeItemCostExponent = 1.5;
    public double prestigeItemEffectExponent = 1.5;

    private static ProgressionConfig instance;
}
