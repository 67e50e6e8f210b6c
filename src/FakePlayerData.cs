/*
 * Player data subset that round-trips through Unity's JsonUtility, with the save time carried as
 * an invariant-culture string because JsonUtility does not serialize DateTime; the current level
 * is read from the adventure-scope level-reached stat.
 */
using System;
using System.Globalization;
using UnityEngine;

public class FakePlayerData {
    public DateTime lastSaveTime;
    public string lastSaveTimeStr;
    public string lastSyncTimeStr;

    public PlayerXp xp = new PlayerXp();
    public PlayerCurrency currency = new PlayerCurrency();

    public PlayerStats stats = new PlayerStats();

    public int GetCurrentGameLevel()
    {
        return stats.GetStat(StatType.LevelReached, StatScope.Adventure);
    }

    public string ToJson()
    {
        return JsonUtility.ToJson(this);
    }

    public void FromJsonOverwrite(string json)
    {
        JsonUtility.FromJsonOverwrite(json, this);
    }

    public void OnBeforeSerialize()
    {
        lastSaveTimeStr = lastSaveTime.ToString(CultureInfo.InvariantCulture);
    }

    public void OnAfterDeserialize()
    {
        // A string that fails to parse leaves lastSaveTime at DateTime.MinValue.
        DateTime.TryParse(lastSaveTimeStr, CultureInfo.InvariantCulture, DateTimeStyles.None, out lastSaveTime);
    }
}
