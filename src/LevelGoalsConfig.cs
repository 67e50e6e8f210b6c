/*
 * Maps each level goal type to a localisation key through a singleton list loaded from Resources.
 */
using Torrobex;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class LevelGoal
{
    public enum Type
    {
        DefeatEnemy,
    }

    public Type type;
    public string titleLoc;
}

[CreateAssetMenu(fileName = "Assets/Resources/Data/Common/LevelGoalsConfig", menuName = "Holy Ship Configs/Level Goals Config")]
[Serializable]
public class LevelGoalsConfig : ScriptableObject
{
    public List<LevelGoal> goals;

    public static LevelGoalsConfig GetInstance()
    {
        // If the asset is missing, instance stays null and the next call tries to load it again.
        if (instance == null)
            instance = Resources.Load<LevelGoalsConfig>("Data/Common/LevelGoalsConfig");

        return instance;
    }

    public LevelGoal Get(LevelGoal.Type type)
    {
        if (goals == null)
            return null;

        // A missing list or an unmatched type gives null. With duplicate entries for one type, the
        // first in list order wins.
        return goals.FirstOrDefault(goal => goal.type == type);
    }

    static LevelGoalsConfig instance = null;
}
