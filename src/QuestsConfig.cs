/*
 * Asset holding the daily quest settings and the list of quests. It is loaded from Resources and
 * cached in a static field. GetDailyRandom returns up to activeQuestsCount distinct quests in
 * random order.
 */
using System.Collections.Generic;
using UnityEngine;
using Torrobex.Game;


[CreateAssetMenu(fileName = "Assets/Resources/Data/Common/QuestsConfig", menuName = "Holy Ship Configs/Quests/Quests config")]
[System.Serializable]
public class QuestsConfig : ScriptableObject
{
    [Tooltip("In minutes")]
    public float updateInterval = 1440;
    public int activeQuestsCount = 3;

    public ChestTierInfo mainRewardChest;

    public string questsLeftLoc;
    public string noQuestsLeftLoc;
    public string mainRewardClaimedLoc;

    public List<QuestInfo> infos;


    static QuestsConfig instance;

    public static QuestsConfig GetInstance()
    {
        // If the load returns null, nothing is cached and the next call tries to load again.
        return instance = instance ?? Resources.Load<QuestsConfig>("Data/Common/QuestsConfig");
    }

    public QuestInfo GetInfo(string id)
    {
        // Returns null when no quest has this id.
        return infos.Find(x => x.id == id);
    }

    public List<QuestInfo> GetDailyRandom()
    {
        return GetRandom(activeQuestsCount);
    }

    List<QuestInfo> GetRandom( int count )
    {
        var list = new List<QuestInfo>();
        if (infos.Count == 0)
            return list;

        list.AddRange(infos);
        list.Shuffle();

        // Example: a count of 3 with only 2 infos returns both of them; a negative count returns
        // none.
        int clampedCount = Mathf.Clamp(count, 0, list.Count);
        
        return list.GetRange(0, clampedCount);
    }
}
