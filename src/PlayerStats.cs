using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Counters per StatType in three scopes: Global for all play, Adventure until the next prestige,
/// Level for the current level. Each scope is a list indexed by the StatType value; a missing entry
/// reads as 0.
/// </summary>
[Serializable]
public class PlayerStats
{
	public List<int> globalStats = new List<int>();
	public List<int> adventureStats = new List<int>();
	public List<int> levelStats = new List<int>();

	/// <summary>
	/// The stat that measures progress toward a level goal.
	/// </summary>
	public static StatType GoalToStat(LevelGoal.Type goal)
	{
		switch (goal)
		{
			case LevelGoal.Type.DefeatEnemy:
				return StatType.CrittersKilled;
		}
		return StatType.None;
	}

	List<int> GetScope(StatScope scope)
	{
		switch (scope)
		{
			case StatScope.Global:
				return globalStats;
			case StatScope.Adventure:
				return adventureStats;
			default:
				return levelStats;
		}
	}

	public int GetStat(StatType type, StatScope scope)
	{
		List<int> stats = GetScope(scope);
		int index = (int)type;
		return index < stats.Count ? stats[index] : 0;
	}

	/// <summary>
	/// Goal progress counts in the Level scope.
	/// </summary>
	public int GetStat(LevelGoal.Type goal)
	{
		return GetStat(GoalToStat(goal), StatScope.Level);
	}

	public void SetStat(StatType type, StatScope scope, int value)
	{
		List<int> stats = GetScope(scope);
		int index = (int)type;
		while (stats.Count <= index)
		{
			stats.Add(0);
		}
		stats[index] = value;
	}

	public void AlterStat(StatType type, StatScope scope, int delta)
	{
		SetStat(type, scope, GetStat(type, scope) + delta);
	}

	public void SetStatAllScopes(StatType type, int value)
	{
		SetStat(type, StatScope.Global, value);
		SetStat(type, StatScope.Adventure, value);
		SetStat(type, StatScope.Level, value);
	}

	public void AlterStatAllScopes(StatType type, int delta)
	{
		AlterStat(type, StatScope.Global, delta);
		AlterStat(type, StatScope.Adventure, delta);
		AlterStat(type, StatScope.Level, delta);
	}

	public void ClearLevelStats()
	{
		levelStats.Clear();
	}

	public void ClearAdventureStats()
	{
		adventureStats.Clear();
	}
}
