/*
 * Holds the ordered list of level configs as a lazily loaded Resources singleton. It maps any
 * level number onto that list cyclically and scans forward or backward from a level for the
 * nearest one whose config has a boss.
 */
using Torrobex;
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Assets/Resources/Data/Common/AllLevelsConfig", menuName = "Holy Ship Configs/Global Levels Config")]
[Serializable]
public class AllLevelsConfig : ScriptableObject
{
    public List<LevelConfig> configs;

    public static AllLevelsConfig GetInstance()
    {
        if (instance == null)
            instance = Resources.Load<AllLevelsConfig>("Data/Common/AllLevelsConfig");

        return instance;
    }

    public LevelConfig GetConfig(int level)
    {
        if (configs == null || configs.Count == 0)
            return null;

        // Level numbers wrap round the list. With 5 configs, level 7 gives configs[2] and level 10
        // gives configs[0].
        return configs[level % configs.Count];
    }

    public int GetNextBossLevel(int currentLevel)
    {
        return SearchBossLevel(currentLevel, true);
    }

    public int GetPrevBossLevel(int currentLevel)
    {
        return SearchBossLevel(currentLevel, false);
    }

    /// <summary>
    /// Returns an unwrapped level number, not a list index, and starts one step past 'from', so
    /// 'from' itself is not tested. With 4 configs where only index 3 has a boss, searching forward
    /// from 5 tests 6 (index 2), then 7 (index 3), and returns 7.
    /// </summary>
    private int SearchBossLevel(int from, bool forward)
    {
        // An empty or missing list has no boss to find, so the starting level comes back
        // unchanged.
        if (configs == null || configs.Count == 0)
            return from;

        int iter = 0;
        int sign = forward ? 1 : -1;
        int step = from + sign;

        // Backward searches that reach negative numbers wrap round to the end of the list.
        while (!configs[(int)Mathf.Repeat(step, configs.Count)].hasBoss && iter < configs.Count)
        {
            step += sign;
            ++iter;
        }

        return step;
    }

    static AllLevelsConfig instance = null;
}
