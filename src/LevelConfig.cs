/*
 * Defines serializable weighted tables for chest presets and enemies, a lighting mood block, and
 * the per-level asset. That asset ties together a baked world cell, a goal, music, spawn tables
 * and three moods. Each table wrapper hands its array to ValWeightSet.GetRandom for the actual
 * weighted pick.
 */
using Torrobex.Game;
using System;
using UnityEngine;

[Serializable]
public class ValWeightChest : ValWeight<ChestSpawnPreset>
{
}

[Serializable]
public class ValWeightSetPreset
{
    public ChestSpawnPreset GetRandom()
    {
        return ValWeightSet.GetRandom(set);
    }

    [SerializeField]
    public ValWeightChest[] set;
}

[Serializable]
public class ValWeightEnemy : ValWeight<BaseEnemy>
{
}

[Serializable]
public class ValWeightSetEnemy
{
    public BaseEnemy GetRandom()
    {
        return ValWeightSet.GetRandom(set);
    }

    [SerializeField]
    public ValWeightEnemy[] set;
}

[Serializable]
public class LevelMood
{
    public Color vignetteColor;

    public Color ambientLightColor;
    public Color shipLightColor;

    /// <summary>
    /// The Range attribute only bounds the inspector slider; code can still assign values outside
    /// 0..1.
    /// </summary>
    [Range(0f, 1f)]
    public float shipLightIntencity;
    public float shipLightDistance;
}


[CreateAssetMenu(fileName = "Assets/Resources/Data/Levels/New level", menuName = "Holy Ship Configs/Level Config")]
[Serializable]
public class LevelConfig : ScriptableObject
{
    public WorldCell GetCell()
    {
        return LoadCell(cellPrefab);
    }

    /// <summary>
    /// cellName is a path relative to WorldCells/Baked/ inside a Resources folder. Resources.Load
    /// returns null when no WorldCell asset matches.
    /// </summary>
    public WorldCell LoadCell(string cellName)
    {
        string pathToCells = "WorldCells/Baked/";
        return Resources.Load<WorldCell>(pathToCells + cellName);
    }

    public string id;
    /// <summary>
    /// The name of a baked cell that GetCell loads on every call, without caching.
    /// </summary>
    public string cellPrefab;
    /// <summary>
    /// This is the flag AllLevelsConfig's boss search tests for each config.
    /// </summary>
    public bool hasBoss;

    public LevelGoal.Type goalType;
    public int goalValue;
    public string locLevelName;
    public string locForcedBossName;

    public BGMParts bgMusic;
    public BGMParts bossMusic;
    public AudioClip bossDefeatSting;
    public AudioClip ambientSfx;

    public ValWeightSetPreset chestSpawn;
    public ValWeightSetEnemy enemySpawns;
    /// <summary>
    /// Uses the same weighted enemy table type as enemySpawns, so a boss pick is one weighted draw
    /// from this array.
    /// </summary>
    public ValWeightSetEnemy bossChances;

    public LevelMood gameplayMood;
    public LevelMood bossMood;
    public LevelMood bossDefeatMood;
}
