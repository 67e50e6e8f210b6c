/*
 * Tracks how long the app was away and turns that stored time into an offline report. A single
 * surviving instance subscribes to the player-data-loaded event and adds the time since the last
 * save. On returning from pause it adds the time since the app went to the background and may
 * raise an unpaused-log event. GetReport spends the accumulated seconds killing critters level by
 * level against the level configs, collecting coins that are capped by a drop count and then
 * adjusted by perks. A static flag lets other code suppress the next unpaused notification; it is
 * cleared on Start and after each handled unpause.
 */
using System;
using System.Collections.Generic;
using TimeMgr = Torrobex.Game.TimeMgr;
using UnityEngine;

/// <summary>
/// Result of one GetReport call; levelsCompleted and crittersKilledPerLevel are only filled when
/// the progress feature is unlocked, and GetReport adds one coin amount to reward.
/// </summary>
public class CaptainsLogReport {
    public int levelsCompleted;
    public int crittersKilled;
    public bool afterPause; // Was this report created due to resuming from pause?
    public List<int> crittersKilledPerLevel = new List<int>();
    public Reward reward = new Reward();
}

public class CaptainsLogSystem : MonoBehaviour {
    /// <summary>
    /// The first instance to wake becomes the shared one; later instances leave it unchanged and
    /// are not kept across scene loads.
    /// </summary>
    static CaptainsLogSystem instance;
    public static CaptainsLogSystem Instance { get { return instance; } }

    /// <summary>
    /// Static so Suppress and Allow work without an instance; it skips only the notification, not
    /// the time accumulation.
    /// </summary>
    static bool isSuppressed;

    public void Awake() {
        if (instance == null)
            instance = this;
    }

    public void OnDestroy() {
        if (instance == this)
            instance = null;
    }

    // Methods for temporarily suppressing the report functionality.

    public static void Suppress() {
        isSuppressed = true;
    }

    public static void Allow() {
        isSuppressed = false;
    }

    void Start()
    {
        if (instance == this)
            DontDestroyOnLoad(gameObject);

        var eventBus = EventBus.Instance;
        if (eventBus == null)
            return;

        // Time since the last save is only credited after player data loads, through
        // OnPlayerDataLoaded.
        eventBus.OnPlayerDataLoaded += OnPlayerDataLoaded;
        // Clear suppression
        isSuppressed = false;
    }

    /// <summary>
    /// Needs the player data, the config and strictly more than minSeconds of stored time.
    /// </summary>
    bool IsReportAvailable()
    {
        return PlayerData.Instance != null && CaptainsLogConfig.GetInstance() != null &&
            PlayerData.Instance.captainsLogSeconds > CaptainsLogConfig.GetInstance().minSeconds;
    }

    public CaptainsLogReport GetReport() {
        if (!IsReportAvailable())
            return null;

        // Get the level from the save data, then simulate killing critters
        // level by level until the accumulated offline seconds run out.

        PlayerData playerData = PlayerData.Instance;
        // Rechecks values that IsReportAvailable already tested, so the locals below can be used
        // directly.
        if (playerData == null)
            return null;

        CaptainsLogConfig config = CaptainsLogConfig.GetInstance();
        if (config == null)
            return null;

        CaptainsLogReport report = new CaptainsLogReport();

        int totalSeconds = playerData.captainsLogSeconds;
        int secondsRemaining = totalSeconds;

        int level = playerData.GetCurrentGameLevel();
        int crittersKilled = playerData.stats.GetStat(StatType.CrittersKilled, StatScope.Level);

        int totalCoins = 0;
        int critterSeconds = config.secondsPerCritter;

        bool totalReport = PlayerFeature.CaptainLogProgress.IsUnlocked();

        // Worked example: secondsPerCritter 10, 35 stored seconds, and a current goal of 5 with 3
        // already killed. Two kills finish the level with 15 seconds left, so the level advances
        // and killed resets to 0. Two more kills bring the seconds to -5 and end the loop, giving
        // 4 critters and per-level counts of 2 and 2.
        while (secondsRemaining > 0) {
            LevelConfig levelData = AllLevelsConfig.GetInstance().GetConfig(level);

            int critterKillGoal = levelData.goalValue;

            int crittersRemainingCount = critterKillGoal - crittersKilled;
            int crittersPerLevel = 0;

            bool keepKilling = true;
            while (keepKilling) {
                crittersPerLevel += 1;
                report.crittersKilled += 1;
                // Only the first maxCoinDrops kills pay coins, each worth the floored critter loot
                // for the one-based level.
                if (report.crittersKilled <= config.maxCoinDrops)
                    totalCoins += Mathf.FloorToInt((float)Progression.CritterCoinsLoot(level + 1));
                crittersRemainingCount -= 1;
                secondsRemaining -= critterSeconds;
                // On a boss level the kill goal never stops the loop, so killing continues there
                // until the seconds run out and the level never advances.
                keepKilling = secondsRemaining > 0 && (crittersRemainingCount > 0 || levelData.hasBoss);
                if(crittersRemainingCount <= 0 && !levelData.hasBoss) {
                    if(totalReport)
                        report.levelsCompleted += 1;
                }
            }

            if (!levelData.hasBoss)
                level += 1;

            if(totalReport)
                report.crittersKilledPerLevel.Add(crittersPerLevel);

            // Assume players will get to the next level with 0 critters killed.
            crittersKilled = 0;
        }

        // Modify offline earnings from perks.
        PerksSystem perks = HSUtil.GetPlayerPerksSystem();
        // Perks adjust the total only after the coin cap has been applied.
        if (perks != null)
            totalCoins = perks.ModifyOfflineReward(totalCoins);

        // Add the earned coins to the report.
        report.reward.currency.Add(new CcyAmount() {
            type = CcyType.Coins,
            amount = totalCoins,
        });

        return report;
    }

    /// <summary>
    /// Sums the seconds needed to clear the remaining kill goals from the current level through the
    /// next boss level, inclusive. For example, a goal of 10 with 4 killed, followed by a boss
    /// level with a goal of 1, gives 7 times secondsPerCritter. Returns 0 when player data or
    /// config is missing.
    /// </summary>
    public static int CalcSecondsToNextBoss()
    {
        int secondsRemaining = 0;

        PlayerData playerData = PlayerData.Instance;
        if (playerData == null)
            return secondsRemaining;

        CaptainsLogConfig config = CaptainsLogConfig.GetInstance();
        if (config == null)
            return secondsRemaining;

        int level = playerData.GetCurrentGameLevel();
        int crittersKilled = playerData.stats.GetStat(StatType.CrittersKilled, StatScope.Level);

        int nextBossLevel = AllLevelsConfig.GetInstance().GetNextBossLevel(level);
        for (int curLevel = level; curLevel <= nextBossLevel; curLevel++)
        {
            LevelConfig levelData = AllLevelsConfig.GetInstance().GetConfig(curLevel);

            int critterKillGoal = levelData.goalValue;

            int crittersRemainingCount = critterKillGoal - crittersKilled;
            secondsRemaining += crittersRemainingCount * config.secondsPerCritter;

            // Saved kill progress only applies to the current level.
            crittersKilled = 0;
        }

        return secondsRemaining;
    }

    /// <summary>
    /// Does nothing until the log feature is unlocked, so time spent in the background before that
    /// is never recorded.
    /// </summary>
    void OnApplicationPause(bool paused) {
        // Remember when the app went to the background.
        if (!PlayerData.Exists() || !PlayerFeature.CaptainLog.IsUnlocked())
            return;
        
        PlayerData playerData = PlayerData.Instance;
        if (playerData == null)
            return;

        if (paused) {
            // background
            playerData.lastPauseTime = TimeMgr.Now;
        } else {
            // foreground
            HandleUnpaused();
        }
    }

    void HandleUnpaused()
    {
        PlayerData playerData = PlayerData.Instance;
        if (playerData == null)
            return;

        DateTime lastPauseTime = PlayerData.Instance.lastPauseTime;
        // MinValue means no pause time has been recorded yet, so nothing is credited.
        if(lastPauseTime > DateTime.MinValue) {
            int curSeconds = Mathf.FloorToInt((float)((TimeMgr.Now) - lastPauseTime).TotalSeconds);
            playerData.captainsLogSeconds += curSeconds;
            // Keeps the total non-negative, for example when the clock now reads earlier than the
            // stored pause time.
            playerData.captainsLogSeconds = Mathf.Clamp(playerData.captainsLogSeconds, 0, int.MaxValue);
            if (IsReportAvailable() && !isSuppressed) {
                EventBus eventBus = EventBus.Instance;
                if (eventBus != null)
                    eventBus.UnpausedLogAvailable();
            }
            // Suppression covers one unpause only; it is cleared here whether or not a
            // notification was sent.
            isSuppressed = false;
        }
    }

    void OnPlayerDataLoaded() {
        // Elapsed time is only credited against a server-synced clock.
        if (!TimeMgr.IsSyncedWithServer)
            return;

        PlayerData playerData = PlayerData.Instance;
        if (playerData == null || !PlayerFeature.CaptainLog.IsUnlocked())
            return;

        DateTime lastSaveTime = PlayerData.Instance.lastSaveTime;
        if (lastSaveTime > DateTime.MinValue) {
            int curSeconds = Mathf.FloorToInt((float)((TimeMgr.Now) - lastSaveTime).TotalSeconds);
            playerData.captainsLogSeconds += curSeconds;
            playerData.captainsLogSeconds = Mathf.Clamp(playerData.captainsLogSeconds, 0, int.MaxValue);
        }

        enabled = true;
    }
}
