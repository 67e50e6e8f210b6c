/*
 * Describes one ship part as an editor-made asset: its id, scene nodes, visuals, type and rarity,
 * perk data, and the game-stage window in which PartsConfig may offer it as a reward.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Assets/Resources/Data/ShipParts/New part", menuName = "Holy Ship Configs/PartInfo")]
[Serializable]
public class PartInfo : ScriptableObject
{
    public string id;

    public string slotNode;

    public string mountNode;

    public GameObject basePrefab;

    public Sprite icon;
    public Sprite bigIcon;
    public string locTitle;

    public PartType type;
    public Rarity rarity;

    public List<Perk> legendaryPerks;

    public string perkSetID;

    public Avatar avatar;

    /// <summary>
    /// When set, the part is skipped by PartsConfig.GetRandomInfo but can still be found by GetInfo
    /// and GetInfoForSlot.
    /// </summary>
    public bool rewardIgnore;

    [Tooltip("Part will appear on stages between min and max (if max is > 0)")]
    public int minGameStage;
    /// <summary>
    /// A value of 0 means there is no upper bound. For example, min 3 and max 0 make the part
    /// eligible from stage 3 onward.
    /// </summary>
    [Tooltip("Ignored if 0")]
    public int maxGameStage;
}
