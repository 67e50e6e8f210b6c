/*
 * Builds localised perk descriptions and holds global perk tuning values. Type and condition
 * tables map enum values to localisation keys and icons. GetPerkText starts from a format template
 * or an override key and fills placeholders for value, type, condition, spawn, chance, buff type,
 * enemy type and duration. Optional sections are passed through HSUtil.FilterString with a flag
 * for each.
 */
using I2.Loc;
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Assets/Resources/Data/Common/PerksConfig", menuName = "Holy Ship Configs/Global Perks Config")]
[Serializable]
public class PerksConfig : ScriptableObject
{
    public static PerksConfig GetInstance()
    {
        if (instance == null)
            instance = Resources.Load<PerksConfig>("Data/Common/PerksConfig");
        return instance;
    }

    /// <summary>
    /// Returns an empty string when the type has no table entry, and GetTypeText and
    /// GetConditionText do the same.
    /// </summary>
    public string GetFormatText(Perk.Type type)
    {
        PerkTypeConfig config = typeConfigs.Find(x => x.type == type);
        if (config == null)
            return string.Empty;

        return I2LocUtil.Get(config.formatLoc);
    }

    public string GetTypeText(Perk.Type type)
    {
        PerkTypeConfig config = typeConfigs.Find(x => x.type == type);
        if (config == null)
            return string.Empty;

        return I2LocUtil.Get(config.loc);
    }

    public string GetConditionText(Perk.Condition condition)
    {
        PerkConditionConfig config = conditionConfigs.Find(x => x.condition == condition);
        if (config == null)
            return string.Empty;

        return I2LocUtil.Get(config.loc);
    }

    public string GetPerkText(Perk perk)
    {
        if (perk == null)
            return string.Empty;

        // With no global locs config, no text is built at all.
        GlobalLocsConfig locsConfig = GlobalLocsConfig.GetInstance();
        if (locsConfig == null)
            return string.Empty;


        // A non-empty override key takes precedence over the type's format template.
        string text = !string.IsNullOrEmpty(perk.overrideLoc) ? I2LocUtil.Get(perk.overrideLoc) : GetFormatText(perk.type);

        if (perk.type != Perk.Type.Buff)
        {
            // The format "{0:0;0}" rounds to a whole number and its negative section has no minus
            // sign, so only the magnitude is shown. For example, 2.5 gives "3" and -2.6 gives "3".
            string valueText = String.Format("{0:0;0}", perk.value);
            // Scales the fraction to a percentage first, so 0.25 gives "25".
            string valuePercent = String.Format("{0:0;0}", Mathf.RoundToInt(perk.value * 100));

            text = text.Replace("{value}", valueText);
            text = text.Replace("{valuePercent}", valuePercent);
        }
        else if (perk.buffConfig != null)
        {
            // For buff perks, the text is replaced wholesale by the buff's detail key, which
            // discards any override or format chosen above. A buff perk with no buffConfig keeps
            // its template with these placeholders unfilled.
            text = I2LocUtil.Get(perk.buffConfig.detailLoc);
            text = text.Replace("{value}", HSUtil.BigDoubleToStr(perk.buffConfig.value));
            text = text.Replace("{valuePercent}", HSUtil.BigDoubleToStr(perk.buffConfig.value * 100));
            text = text.Replace("{activeTime}", HSUtil.BigDoubleToStr(perk.buffConfig.activeTime));
            text = text.Replace("{actPerSecond}", HSUtil.BigDoubleToStr(perk.buffConfig.actPerSecond));
        }
        
        // Runs after both branches, so {type} and {condition} inside buff detail text are filled
        // too.
        text = text.Replace("{type}", GetTypeText(perk.type));
        text = text.Replace("{condition}", GetConditionText(perk.condition));


        // spawnPrefab wins over spawnChest. If neither is set, {spawn} stays in the text.
        if (perk.spawnPrefab != null)
        {
            text = text.Replace("{spawn}", I2LocUtil.Get(perk.spawnPrefab.titleLoc));
        }
        else if (perk.spawnChest != null)
        {
            text = text.Replace("{spawn}", I2LocUtil.Get(perk.spawnChest.Tier.Title));
        }

        // Filtered before {chance} is replaced. The chanceOpt section is turned on only when the
        // activation chance is below 1.
        text = HSUtil.FilterString(text, "chanceOpt", perk.activationChance < 1);

        if (perk.activationChance < 1)
        {
            string chance = String.Format("{0:0;0}", perk.activationChance);
            // The percentage form of the chance, so 0.35 gives "35".
            string chancePercent = String.Format("{0:0;0}", Mathf.RoundToInt(perk.activationChance * 100));

            text = text.Replace("{chance}", chance);
            text = text.Replace("{chancePercent}", chancePercent);
        }

        // The flag is on for the two buff-value perk types or a has-buff condition. {buffTypeCond}
        // is replaced whether or not the flag is on.
        text = HSUtil.FilterString(text, "buffTypeOpt", perk.type == Perk.Type.OutBuffValue || perk.type == Perk.Type.InBuffValue
                                                        || perk.condition == Perk.Condition.HasBuff);
        string buffCond = I2LocUtil.Get(locsConfig.GetBuffTypeLoc(perk.buffCondition));
        text = text.Replace("{buffTypeCond}", buffCond);

        text = HSUtil.FilterString(text, "enemyTypeOpt", perk.actorType != ActorType.All);
        string actorCond = I2LocUtil.Get(locsConfig.GetActorTypeLoc(perk.actorType));
        text = text.Replace("{enemyTypeCond}", actorCond);

        text = HSUtil.FilterString(text, "durationOpt", perk.overrideDuration > 0);
        // Always replaced, even when overrideDuration is 0 and the durationOpt flag is off.
        text = text.Replace("{duration}", perk.overrideDuration.ToString());

        return text;
    }

    public Sprite GetIcon(Perk.Type type)
    {
        PerkTypeConfig config = typeConfigs.Find(x => x.type == type);
        return config == null ? null : config.icon;
    }

    [SerializeField]
    private List<PerkTypeConfig> typeConfigs;

    [SerializeField]
    private List<PerkConditionConfig> conditionConfigs;

    [SerializeField]
    public bool isStacking;

    [SerializeField] 
    public float lowHealthThreshold;

    [SerializeField]
    public float defaultDuration;

    [Serializable]
    public class PerkTypeConfig
    {
        public Perk.Type type;
        public string loc;
        public string formatLoc;
        public Sprite icon;
    }

    [Serializable]
    public class PerkConditionConfig
    {
        public Perk.Condition condition;
        public string loc;
    }

    [SerializeField] public float surroundRadius = 20f;
    [SerializeField] public int surroundEnemiesCount = 3;



    private static PerksConfig instance = null;
}
