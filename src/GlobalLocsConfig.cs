/*
 * Maps actor types and buff types to localization keys set in the inspector, and also holds a few
 * fixed keys. Each lookup scans its list and returns the first entry whose type matches, or an
 * empty string when none does. The asset itself is loaded from Resources and cached on the first
 * GetInstance call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(fileName = "Assets/Resources/Data/Common/GlobalLocsConfig", menuName = "Holy Ship Configs/Common Configs/Global Locs Config")]
public class GlobalLocsConfig : ScriptableObject
{
    private static GlobalLocsConfig instance;

    [SerializeField]
    public string estimateLoc;

    [SerializeField]
    private List<ActorTypeLoc> actorTypeLocs = new List<ActorTypeLoc>();

    [SerializeField]
    private List<BuffTypeLoc> buffTypeLocs = new List<BuffTypeLoc>();

    [SerializeField]
    public string cantAffordLoc = "HS/Generic/cant_afford";

    public static GlobalLocsConfig GetInstance()
    {
        if(instance != null)
            return instance;

        instance = Resources.Load<GlobalLocsConfig>("Data/Common/GlobalLocsConfig");
        return instance;
    }

    /// <summary>
    /// Linear search; if one type has duplicate entries, the earlier one in the list wins.
    /// </summary>
    public string GetActorTypeLoc(ActorType type)
    {
        var item = actorTypeLocs.FirstOrDefault(x => x.type == type);
        return item != null ? item.loc : string.Empty;
    }

    public string GetBuffTypeLoc(Buff.Type type)
    {
        var item = buffTypeLocs.FirstOrDefault(x => x.type == type);
        return item != null ? item.loc : string.Empty;
    }

    [Serializable]
    private class ActorTypeLoc
    {
        public ActorType type;
        public string loc;
    }

    [Serializable]
    private class BuffTypeLoc
    {
        public Buff.Type type;
        public string loc;
    }
}
