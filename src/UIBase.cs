/*
 * Drives the main in-game HUD: level numbers and boss markers, the goal bar, the menu buttons,
 * skill buttons, notification badges and the mermando boost readout. Start fills the one-time
 * level labels and boss markers when a level exists, and Update re-reads feature, goal, consumable
 * and skill state every frame. A feature's visible flag sets whether its button is shown, while
 * its unlocked flag sets whether the button responds, so a button can appear but stay disabled.
 * Menu buttons open a screen and then block this canvas and the top panel until that screen
 * reports open. Skill and boss requests made while the level is paused wait until it resumes.
 */
using I2.Loc;
using System;
using System.Collections;
using System.Collections.Generic;
using Torrobex.Game;
using UnityEngine;
using UnityEngine.UI;

public class UIBase : MonoBehaviour
{
    [SerializeField] private GameObject mainPanel;
    [SerializeField] private Button bossFightBtn;
    [SerializeField] private GameObject bottomPanel;
    /// <summary>
    /// Toggled by ToggleUILevelTest; the bottom panel is always set to the opposite state.
    /// </summary>
    [SerializeField] private UILevelTest uiLevelTest;

    [SerializeField] private GameObject stashButton;
    [SerializeField] private GameObject crewButton;

    [SerializeField] private Button upgradeButton;
    [SerializeField] private Button storeButton;
    [SerializeField] private Button prestigeButton;
    [SerializeField] private Button skillListButton;
    [SerializeField] private Button questsButton;

    [SerializeField] private CurrencyFlyingTarget contractsTarget;
    [SerializeField] private CurrencyFlyingTarget prestigeTarget;
    [SerializeField] private CurrencyFlyingTarget consumablesTarget;
    [SerializeField] private CurrencyFlyingTarget xpTarget;

    [SerializeField] private List<UIIngameSkillDisplay> skillBtns;
    [SerializeField] private GameObject skillBackground;

    [SerializeField] private Button mermandoBtn;

    [SerializeField] private GameObject stashNotif;
    [SerializeField] private GameObject crewNotif;
    [SerializeField] private GameObject partsNotif;
    [SerializeField] private GameObject partsUpgradeNotif;
    [SerializeField] private GameObject prestigeNotif;
    [SerializeField] private GameObject questsNotif;

    /// <summary>
    /// Shown only while the level is in play mode and GoalProgress is unlocked; Update sets this
    /// every frame.
    /// </summary>
    [SerializeField] private GameObject playModeOnlyRoot;

    [SerializeField] private Text prevLevelTxt;
    [SerializeField] private Text currLevelTxt;
    [SerializeField] private Text nextLevelTxt;

    [SerializeField] private GameObject prevLevelBoss;
    [SerializeField] private GameObject currLevelBoss;
    [SerializeField] private GameObject nextLevelBoss;

    [SerializeField] private GameObject[] goalGroups;
    [SerializeField] private UIProgressBar goalProgress;
    [SerializeField] private Text goalTitleTxt;

    [SerializeField] private UIEffectDisplay mermandoMultiplier;
    [SerializeField] private GameObject mermandoNoMultiplier;

    [SerializeField] private GameObject equippedCrew;

    /// <summary>
    /// Delay in real seconds, unaffected by time scale, before ActivateBlessingCR re-applies the
    /// mermando button state.
    /// </summary>
    [SerializeField] private float tmpBlessingDelay = 10;

    /// <summary>
    /// Taken from the level's ship in Start; it stays unset if no level existed then, and OnSkill
    /// and the deferred skill call use it.
    /// </summary>
    private Actor shipActor;

    /// <summary>
    /// The live instance, set in Awake and cleared in OnDestroy, so other code must check it for
    /// null.
    /// </summary>
    public static UIBase current;
    
    
    #region properties

    public GameObject StashButton
    {
        get { return stashButton; }
    }

    public GameObject CrewButton
    {
        get { return crewButton; }
    }

    public CurrencyFlyingTarget ContractsTarget
    {
        get { return contractsTarget; }
    }

    public CurrencyFlyingTarget PrestigeTarget
    {
        get { return prestigeTarget; }
    }

    public CurrencyFlyingTarget ConsumablesTarget
    {
        get { return consumablesTarget; }
    }

    public CurrencyFlyingTarget XpTarget
    {
        get { return xpTarget; }
    }

    #endregion

    private void Awake()
    {
        current = this;
    }

    private void Start()
    {
        var level = Level.current;
        if (level == null) return;

        // Start returns before this when there is no level, leaving every label and marker at its
        // scene default.
        shipActor = level.TheShip.Actor;

        var data = PlayerData.Instance;
        // The stored level is zero-based, so a stored 0 shows "1" now, "2" next and hides the
        // previous label.
        var currLevelNum = data.GetCurrentGameLevel() + 1;
        if (prevLevelTxt != null)
        {
            prevLevelTxt.text = string.Format("{0}", currLevelNum - 1);
            // Hides the previous number when the shown level is the first, which has no level
            // before it.
            prevLevelTxt.gameObject.SetActive(currLevelNum > 1);
        }
        if (currLevelTxt != null)
        {
            currLevelTxt.text = string.Format("{0}", currLevelNum);            
        }
        if (nextLevelTxt != null)
        {
            nextLevelTxt.text = string.Format("{0}", currLevelNum + 1);
        }
        if (prevLevelBoss != null)
        {
            // Looks up the config one below the stored level, so a stored 2 checks config 1;
            // stored values of 1 or less hide the marker.
            var prevLevel = data.GetCurrentGameLevel() - 1;
            prevLevelBoss.SetActive(prevLevel > 0 && AllLevelsConfig.GetInstance().GetConfig(prevLevel).hasBoss);
        }
        // Current and next markers come from the shared method so they can be refreshed later
        // without rerunning Start.
        UpdateBossIndicators();

        if (goalTitleTxt != null)
        {
            var goal = level.GetGoalInfo();
            if (goal != null)
            {
                goalTitleTxt.text = I2LocUtil.GetParam(goal.titleLoc, level.GetGoalValue());
            }
        }

        if (mermandoBtn != null)
        {
            // Shown when the feature is visible but clickable only once it is unlocked;
            // ActivateBlessingCR applies these two lines again after a delay.
            mermandoBtn.gameObject.SetActive(data.IsFeatureVisible(PlayerFeature.Merman));
            mermandoBtn.interactable = data.IsFeatureUnlocked(PlayerFeature.Merman);
        }

        StartCoroutine(ActivateBlessingCR());
    }

    /// <summary>
    /// Public so the next and current boss markers can be refreshed after level configs change. The
    /// current marker prefers the running level's config and the next marker prefers the rigged
    /// config, and each falls back to the shared config table.
    /// </summary>
    public void UpdateBossIndicators()
    {
        var data = PlayerData.Instance;
        if (data == null) return;

        if (currLevelBoss != null)
        {
            var currBossNum = data.GetCurrentGameLevel();
            var currLevel = Level.current.CurrentLevelConfig ?? AllLevelsConfig.GetInstance().GetConfig(currBossNum);

            // A stored level of 0 always hides the current boss marker, whatever its config says.
            currLevelBoss.SetActive(currBossNum > 0 && currLevel.hasBoss);

            Debug.LogFormat(currLevel, "<color=green>Current Level:</color> {0}", currLevel);
        }
        if (nextLevelBoss != null)
        {
            var nextBossNum = data.GetCurrentGameLevel() + 1;
            // A rigged config, when set, replaces the table lookup for the next level.
            var nextLevel = Level.riggedLevelConfig ?? AllLevelsConfig.GetInstance().GetConfig(nextBossNum);

            nextLevelBoss.SetActive(nextBossNum > 0 && nextLevel.hasBoss);

            Debug.LogFormat(nextLevel, "<color=Green>Next Level:</color> {0}", nextLevel);
        }
    }

    private void OnDestroy()
    {
        current = null;
    }

    /// <summary>
    /// Runs every frame with no change checks for most widgets, so any feature unlock, boost or
    /// goal change shows on the next frame.
    /// </summary>
    private void Update()
    {
        var level = Level.current;
        if ( level == null ) return;

        if (bossFightBtn != null)
        {
            bossFightBtn.gameObject.SetActive(level.IsBossAvailable() );
        }

        if (goalGroups != null)
        {
            for (int i = 0, len = goalGroups.Length; i < len; ++i)
            {
                var goalGroup = goalGroups[i];
                // All goal groups share one state: shown exactly when GoalProgress is unlocked.
                goalGroup.SetActive(PlayerFeature.GoalProgress.IsUnlocked());
            }
        }
        if (playModeOnlyRoot != null)
        {
            playModeOnlyRoot.SetActive( level.IsPlayModeActive() && PlayerFeature.GoalProgress.IsUnlocked());
        }

        if (upgradeButton != null)
        {
            upgradeButton.interactable = PlayerFeature.Upgrade.IsUnlocked();
            upgradeButton.gameObject.SetActive(PlayerFeature.Upgrade.IsVisible());
        }

        if (stashButton != null)
        {
            stashButton.GetComponent<Button>().interactable = PlayerFeature.Stash.IsUnlocked();
            stashButton.SetActive(PlayerFeature.Stash.IsVisible());
        }
        if (storeButton != null)
        {
            storeButton.interactable = PlayerFeature.Store.IsUnlocked();
            storeButton.gameObject.SetActive(PlayerFeature.Store.IsVisible());
        }
        if (crewButton != null)
        {
            crewButton.GetComponent<Button>().interactable = PlayerFeature.Crew.IsUnlocked();
            crewButton.SetActive(PlayerFeature.Crew.IsVisible());
        }
        if (skillListButton != null)
        {
            skillListButton.interactable = PlayerFeature.SkillList.IsUnlocked();
            skillListButton.gameObject.SetActive(PlayerFeature.SkillList.IsVisible());
        }
        if (prestigeButton != null)
        {
            prestigeButton.interactable = PlayerFeature.Prestige.IsUnlocked();
            prestigeButton.gameObject.SetActive(PlayerFeature.Prestige.IsVisible());
        }
        if (questsButton != null)
        {
            questsButton.interactable = PlayerFeature.Quest.IsUnlocked();
            questsButton.gameObject.SetActive(PlayerFeature.Quest.IsVisible());
        }

        if (mermandoMultiplier != null)
        {
            var config = MermandoConfig.GetInstance();
            PlayerConsumable consumable = null;
            string loc = string.Empty;
            // Starts from the no-boost state; each active boost found below switches to the
            // multiplier display.
            mermandoMultiplier.gameObject.SetActive(false);
            mermandoNoMultiplier.SetActive(true);

            if ( PlayerData.Instance.consumables.HasActiveOfInfo(config.boostMultiplierSmall))
            {
                consumable = PlayerData.Instance.consumables.active.Find(x => x.consumableId == config.boostMultiplierSmall.id);
                loc = config.multiplierSmallLoc;
                mermandoMultiplier.gameObject.SetActive(true);
                mermandoNoMultiplier.SetActive(false);
            }

            if (PlayerData.Instance.consumables.HasActiveOfInfo(config.boostMultiplierMedium))
            {
                consumable = PlayerData.Instance.consumables.active.Find(x => x.consumableId == config.boostMultiplierMedium.id);
                loc = config.multiplierMediumLoc;
                mermandoMultiplier.gameObject.SetActive(true);
                mermandoNoMultiplier.SetActive(false);
            }

            // Checks run small, medium, then large, so when several are active the largest one's
            // consumable and text are the ones shown.
            if (PlayerData.Instance.consumables.HasActiveOfInfo(config.boostMultiplierLarge))
            {
                consumable = PlayerData.Instance.consumables.active.Find(x => x.consumableId == config.boostMultiplierLarge.id);
                loc = config.multiplierLargeLoc;
                mermandoMultiplier.gameObject.SetActive(true);
                mermandoNoMultiplier.SetActive(false);
            }

            // With no active boost this passes a null consumable and an empty string, and the
            // multiplier object stays hidden.
            mermandoMultiplier.Fill( consumable, loc);
        }

        // The skill background is shown when at least one skill button is visible and hidden when
        // none is.
        var anySkillVisible = false;
        for (int i = 0; i < skillBtns.Count; ++i)
        {
            var skillBtn = skillBtns[i];
            if (skillBtn == null) continue;
            var skillVisible  = skillBtn.PlayerSkill.isVisible;
            // SetActive is called only when the state differs, avoiding repeated activation calls
            // each frame.
            if (skillBtn.gameObject.activeSelf != skillVisible) skillBtn.gameObject.SetActive(skillVisible);
            if ( skillVisible ) anySkillVisible = true;
        }
        if (skillBackground != null && skillBackground.activeSelf != anySkillVisible)
        {
            skillBackground.SetActive(anySkillVisible);
        }

        if (equippedCrew != null)
        {
            equippedCrew.SetActive(PlayerData.Instance.IsFeatureUnlocked(PlayerFeature.Crew));
        }

        UpdateLevelProgress();
        UpdateNotifications();
    }

    /// <summary>
    /// Re-reads the merman feature after the delay so a visibility or unlock change made since
    /// Start reaches the button.
    /// </summary>
    private IEnumerator ActivateBlessingCR()
    {
        yield return new WaitForSecondsRealtime(tmpBlessingDelay);
        if (mermandoBtn != null)
        {
            mermandoBtn.gameObject.SetActive(PlayerData.Instance.IsFeatureVisible(PlayerFeature.Merman));
            mermandoBtn.interactable = PlayerData.Instance.IsFeatureUnlocked(PlayerFeature.Merman);
        }
    }

    /// <summary>
    /// While paused the summon waits in DeferredGoToBoss, which polls each frame and raises
    /// BossSummoned once play resumes.
    /// </summary>
    public void GoToBoss()
    {
        if (Level.current.IsPaused)
        {
            StartCoroutine(DeferredGoToBoss());
            return;
        }
        EventBus.Instance.BossSummoned();
    }

    private IEnumerator DeferredGoToBoss()
    {
        while (Level.current.IsPaused)
        {
            yield return null;
        }
        EventBus.Instance.BossSummoned();
    }

    /// <summary>
    /// Flips the test panel and puts the bottom panel in the opposite state, so only one of them is
    /// shown.
    /// </summary>
    public void ToggleUILevelTest()
    {
        if (uiLevelTest == null) return;

        var shouldBeActive = !uiLevelTest.gameObject.activeSelf;
        uiLevelTest.gameObject.SetActive(shouldBeActive);

        if (bottomPanel != null)
        {
            bottomPanel.SetActive(!shouldBeActive);
        }
    }

    private void UpdateLevelProgress()
    {
        if (goalProgress == null) return;

        // Level.current is not checked here; Update only calls this after confirming a level
        // exists.
        goalProgress.SetProgress(Level.current.GetGoalProgress());
    }

    /// <summary>
    /// Badges are switched each frame from the "new" flags of each player data area.
    /// </summary>
    private void UpdateNotifications()
    {
        var data = PlayerData.Instance;
        if (data == null) return;

        if (partsNotif != null )
        {
            // The parts badge needs new parts plus both the Upgrade and UpgradeIdentifyAndEquip
            // features unlocked.
            partsNotif.SetActive(data.parts.HasNew && PlayerFeature.Upgrade.IsUnlocked() && PlayerFeature.UpgradeIdentifyAndEquip.IsUnlocked());
        }

        if (partsUpgradeNotif != null)
        {
            // The upgrade badge needs an upgradable ship part plus both Upgrade and UpgradeOthers
            // unlocked.
            partsUpgradeNotif.SetActive(data.ship.shipBase.CanUpgradeAny() && PlayerFeature.Upgrade.IsUnlocked() && PlayerFeature.UpgradeOthers.IsUnlocked());
        }

        if (prestigeNotif != null)
        {
            prestigeNotif.SetActive(data.prestiges.HasNew);
        }

        if (crewNotif != null)
        {
            crewNotif.SetActive(data.crewDeck.HasNew);
        }
        
        if (stashNotif != null)
        {
            stashNotif.SetActive(data.chests.HasNew);
        }

        if (questsNotif != null)
        {
            questsNotif.SetActive(data.quests.HasNew);
        }
    }

    public void SetPanelActive(bool isActive)
    {
        mainPanel.SetActive(isActive);
    }


    #region Skills

    /// <summary>
    /// Pairs button i with in-game skill i + 1 and player skill i, then shows the button by the
    /// player skill's visible flag. With four in-game skills, buttons 0 to 2 get skills 1 to 3 and
    /// the loop stops at button 3.
    /// </summary>
    public void InitSkills(List<IngameSkill> ingameSkills)
    {
        if (ingameSkills == null) return;
        
        List<PlayerSkill> playerSkills = PlayerData.Instance.skills.skills;
        for (int i = 0; i < skillBtns.Count; i++)
        {
            var btn = skillBtns[i];
            if (btn == null) continue;
            if (i + 1 >= ingameSkills.Count) break;

            IngameSkill sourceSkill = ingameSkills[i + 1]; // We don't want to show the active ability
            if (sourceSkill == null) continue;

            // A missing player skill at this index leaves the button untouched rather than hiding
            // it.
            PlayerSkill playerSkill = i >= playerSkills.Count ? null : playerSkills[i];
            if (playerSkill == null) continue;

            btn.gameObject.SetActive(playerSkill.isVisible);
            btn.Fill(sourceSkill, playerSkill);
        }
    }

    /// <summary>
    /// A skill pressed while paused is queued in DeferredPerformSkillCR and runs once the pause
    /// ends.
    /// </summary>
    public void OnSkill(int skillIdx)
    {
        if (Level.current == null) return;
        if (Level.current.IsPaused)
        {
            StartCoroutine(DeferredPerformSkillCR(skillIdx));
            return;
        }
        shipActor.PerformSkill(skillIdx);
    }

    private IEnumerator DeferredPerformSkillCR(int skillIdx)
    {
        while (Level.current.IsPaused)
        {
            yield return null;
        }
        shipActor.PerformSkill(skillIdx);
    }

    #endregion

    public void OnStashBtn()
    {
        UIStash.Open();
        LockUntilUI(UIStash.uiName);
    }

    public void OnUpgradeBtn()
    {
        // This button alone checks whether its menu is already open, so repeated taps do not open
        // it twice.
        if ( !UIMgr.IsOpen( UIShipUpgradeMenu.uiName ))
        {
            UIShipUpgradeMenu.Open();
            LockUntilUI(UIShipUpgradeMenu.uiName);
        }
    }

    /// <summary>
    /// Makes this canvas and the top panel ignore input until the named UI reports open, so taps
    /// made while the screen opens are not taken. Needs a CanvasGroup on this object and on
    /// UITopPanel.current.
    /// </summary>
    public void LockUntilUI(string uiName)
    {
        CanvasGroup cg = GetComponent<CanvasGroup>();
        CanvasGroup panelCg = UITopPanel.current.GetComponent<CanvasGroup>();
        cg.interactable = false;
        panelCg.interactable = false;
        StartCoroutine(LockUntilUICR(uiName));
    }

    private IEnumerator LockUntilUICR(string uiName)
    {
        CanvasGroup cg = GetComponent<CanvasGroup>();
        CanvasGroup panelCg = UITopPanel.current.GetComponent<CanvasGroup>();
        // If the named UI never reports open, both canvas groups stay non-interactable.
        yield return new WaitUntil(() => UIMgr.IsOpen(uiName));
        cg.interactable = true;
        panelCg.interactable = true;
    }

    public void OnCrewBtn()
    {
        UICrew.Open();
        LockUntilUI(UICrew.uiName);
    }

    public void OnPortBtn()
    {
        UIPortPrestige.Open();
        LockUntilUI(UIPortPrestige.uiName);
    }

    public void OnStoreBtn()
    {
        UIStore.Open();
        LockUntilUI(UIStore.uiName);
    }

    public void OnSkillsBtn()
    {
        UISkills.Open();
        LockUntilUI(UISkills.uiName);
    }

    public void OnQuestBtn()
    {
        UIQuests.Open();
        LockUntilUI(UIQuests.uiName);
    }

    public void OnMermandoBtn()
    {
        UIMermando.Open();
        LockUntilUI(UIMermando.uiName);
    }
}
