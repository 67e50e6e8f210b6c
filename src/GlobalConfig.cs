/*
 * Asset of game-wide tuning values edited in the inspector, loaded from Resources by GetInstance
 * on first use and cached statically; if loading fails, instance stays null and the load is
 * retried on the next call.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Assets/Resources/Data/Common/GlobalConfig", menuName = "Holy Ship Configs/GlobalConfig")]
public class GlobalConfig : ScriptableObject {

    public float shipNormalSpeed = 5;
    public float shipBossSpeed = 10;
    public float hpRegainInterval = 0.2f;
    public float hpRegainPercent = 0.1f;
    public float noRepairTimeout = 5f;
    /// <summary>
    /// Range limits the inspector slider to 0..1; values set from code are not clamped.
    /// </summary>
    [Range(0, 1)]
    public float criticalChance = 0.1f;
    public float criticalPercent = 0.25f;

    public StoreItemInfo reviveStoreItem;

    public int minMultiKill = 3;

    [Range(0, 1)]
    public float dodgeChance = 0.1f;

    public Price startCurrency;
    public Price startCurrencyAfterPrestige;
    public int bossTicketCount = 3;
    public int newPartLevelShift = 2;

    public ChestTierInfo tempLevelupChest;
    public ChestTierInfo incentiveChest;

    /// <summary>
    /// How adChestSpeedup is read depends on adChestSpeedupAbsolute below.
    /// </summary>
    [Tooltip("If absoulte enabled - in seconds, 0..1 otherwise.")]
    public float adChestSpeedup = 0.5f;
    public bool adChestSpeedupAbsolute;

    [Range(0, 1)]
    public float slowTimeScale = 0.35f;
    [Range(0, 1)]
    public float slowVolume = 0.25f;
    [Range(0, 1)]
    public float slowPitch = 1f;
    public AudioClip transitionSFX;
    public AudioClip bossAvailableSFX;
    public float slowLerpDuration = 1f;

    public float damageUiAccumulateDelay = 0.05f;

    static GlobalConfig instance;
    public static GlobalConfig GetInstance()
    {
        if( instance != null )
            return instance;

        instance = Resources.Load<GlobalConfig>("Data/Common/GlobalConfig");
        return instance;
    }
}
