using UnityEngine;
using UnityToolbag;

namespace UnityToolbag
{
    /// <summary>
    /// Marked serializable so Unity saves it inline within the component that holds it.
    /// </summary>
    [System.Serializable]
    public class AnimParamsConfig
    {
        [SerializeField]
        protected string instanceId; //allows a copy of the parametered animation for concurrency situation
    }
}
//Creature groups
public enum ActorType
{
    Player = 0,
    Critter = 1,
    Boss = 2,
    Support = 3, //supporting actors are ones need targets for AOEs and skills, but cannot be destroyed and should not count card slots in battle
    All = 4
}
//used mostly in Ability activation such as ranged attack vs melee
public enum ActivationType
{
    PathDistance = 0, //requires Pathfinding active on actors
    SimpleDistance = 1
}
//for Idle, Run, etc
public enum FacingType
{
    None = 0,
    Side = 1,
    Front = 2
}
//kinds of entities spawned in battle
public enum SpawnType
{
    Enemy = 0,
    Boss = 1,
    Chest = 2,
    Crew = 3,
    Passenger = 4,
    Merman = 5,
    Scenery = 6
}
//placement types
public enum PlacementType
{
    Side = 0,             // one to either side
    Enemy = 1,            // in front of enemy
    RandomRadius = 2,     // in random spot in local relative position
    AttachedToSpawner = 3 // attached to spawner, if specified
}
//flags of moment to activate enemy spawn
public enum SpawnMoment
{
    None = 0,
    Immidiate = 1,
    OnMeleeHit = 2,
    OnVolleyHit = 3
}

/// <summary>
/// Values are implicit, Coins 0 to Crowns 2, so inserting or reordering members changes their
/// numbers.
/// </summary>
public enum CcyType
{
    Coins,
    Gems,
    Crowns
}

/// <summary>
/// Implicit values run from CrewShard 0 to Rating 6; declaration order sets each number.
/// </summary>
public enum ChestFlow
{
    CrewShard,
    Levelup,
    Prestige,
    Loot,
    StorePurchase,
    Auth,
    Rating
}

public static class Constants
{
    /// <summary>
    /// Frame durations in seconds for fixed rates; DELTA_60FPS is about 0.0167 and DELTA_5FPS is
    /// 0.2.
    /// </summary>
    public const float DELTA_60FPS = 1.0F / 60.0F;
    public const float DELTA_30FPS = 1.0F / 30.0F;
    public const float DELTA_20FPS = 1.0F / 20.0F;
    public const float DELTA_15FPS = 1.0F / 15.0F;
    public const float DELTA_10FPS = 1.0F / 10.0F;
    public const float DELTA_5FPS = 1.0F / 5.0F;
    public const float DELTA_1FPS = 1.0F / 1.0F;
    public const string MASTER_ANIMATOR_PATH = "Assets/Animation/FighterMaster/FighterMaster.controller";
    public const float AUTOFIGHT_SPEED = 3.0F;
}

namespace Torrobex.Game
{
    public delegate void FSMStateEventDg();

    /// <summary>
    /// Unknown is 0, the default for an unset field; the others follow in declaration order.
    /// </summary>
    public enum StoreType
    {
        Unknown,
        Google,
        Amazon,
        Apple,
        Globe,
        Smart,
        Naranya
    }

    public delegate void VoidDelegate();
}

/// <summary>
/// Each member owns one bit so features combine into a single mask, such as Store | Crew = 12; new
/// members need the next free shift, 1 &lt;&lt; 23.
/// </summary>
[System.FlagsAttribute]
public enum PlayerFeature
{
    Upgrade = 1 << 0,
    Stash = 1 << 1,  //equipment
    Store = 1 << 2,
    Crew = 1 << 3,  //crewmembers
    GoalProgress = 1 << 4,
    Passenger = 1 << 5,
    SkillList = 1 << 6,
    Prestige = 1 << 7,
    ChestSpawn = 1 << 8,
    Quest = 1 << 9,
    Merman = 1 << 10,
    CaptainLog = 1 << 11,
    Notification = 1 << 12,
    UpgradeIdentifyAndEquip = 1 << 13,
    UpgradeOthers = 1 << 14, //any non-crew upgrade (select/equip/upgrade) feature
    TopHud = 1 << 15, // hud parts on the top of the screen
    UpgradeInfo = 1 << 16,
    Consumable = 1 << 17,
    Revive = 1 << 18,
    ReviewPrompt = 1 << 19,
    Menu = 1 << 20,
    AuthPrompt = 1 << 21,
    CaptainLogProgress = 1 << 22 // captain log fight progression (HUD)
}

public enum SkillType
{
    Melee = 0,
    Cannons = 1
}

public enum PartType
{
    Attack = 0,
    Armor = 1,
    Skill = 2
}

public enum Rarity
{
    Common = 0,
    Uncommon = 1,
    Rare = 2,
    Legendary = 3
}

public enum LeaderboardEnvironment
{
    Staging = 0,
    Production = 1
}

public enum NotificationType
{
    LevelUp = 0,
    Auth = 1
}

public enum SDKStatus
{
    Unknown = 0,
    Failed = 1,
    Success = 2
}

public enum StatScope
{
    Global = 0,
    Adventure = 1,
    Level = 2
}

public enum StatType
{
    None = 0,
    LevelReached = 1,
    CrittersKilled = 2,
    BossesKilled = 3,
    ChestsCollected = 4,
    CratesTapOpen = 5,
    ChestsOpen = 6,
    Multikills = 7,
    CastawaysRescued = 8,
    LootGold = 9,
    PartLevelups = 10,
    AutoDamageDealt = 11,
    TotalDamageTaken = 12,
    SkillDamageDealt = 13,
    PrestigeCount = 14,
    LockedChestsOpen = 15
}
