using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What the analytics report: the levels whose boss fights are reported, and the gold buff
/// consumables whose state goes with each event. Loaded from Resources/Data/Common/AnalyticsConfig.
/// </summary>
[CreateAssetMenu(fileName = "Assets/Resources/Data/Common/AnalyticsConfig", menuName = "Holy Ship Configs/AnalyticsConfig")]
public class AnalyticsConfig : ScriptableObject
{
    [SerializeField] List<int> reportableBossLevels = new List<int>();
    [SerializeField] ConsumableInfo offlineGoldConsumable;
    [SerializeField] ConsumableInfo mermanGoldConsumable;

    public ConsumableInfo OfflineGoldConsumable { get { return offlineGoldConsumable; } }
    public ConsumableInfo MermanGoldConsumable { get { return mermanGoldConsumable; } }

    static AnalyticsConfig instance;

    public static AnalyticsConfig Instance
    {
        get { return instance ?? (instance = Resources.Load<AnalyticsConfig>("Data/Common/AnalyticsConfig")); }
    }

    public bool IsBossReportable(int level)
    {
        return reportableBossLevels.Contains(level);
    }
}
