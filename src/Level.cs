/*
 * Runs one level scene: it loads the level config in Awake, builds the world cell and starts
 * music, the fade-in and the UI queue in Start, and then drives a small state machine (Map, boss
 * summoned or spawned, waiting for loot, completed) from goal progress checked each frame and from
 * EventBus events. Handlers subscribed in OnEnable keep lists of live enemies, support units and
 * loot chests, which the splash, nearest-enemy and force-kill code read. Toasts and dialogs go
 * through a shared UIQueue that a coroutine pumps every frame, and ending the level waits for that
 * queue to empty before fading out and reloading the Level scene. Touch input is routed either to
 * a Tappable hit by a raycast or to the public onTouch callbacks.
 */
using Torrobex.Game;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Level : MonoBehaviour
{
	/// <summary>
	/// The order of these values matters: IsNormalSpawnAllowed, OnSkillUnlocked, OnPlayerLevelUp
	/// and OnRespawnPlayer compare states with &lt; and &gt;=, so inserting or reordering values
	/// changes which phase counts as "before" or "after" the boss.
	/// </summary>
	public enum State
	{
		Map,
		BossSummoned,
		BossSpawned,
		WaitingEndLoot,
		Completed
	}

	[SerializeField]
	private Ship theShip;

	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it is null between scene loads.
	/// </summary>
	public static Level current = null;

	/// <summary>
	/// Consumed once in Awake and then reset, so later loads fall back to the config for the
	/// player's current game level.
	/// </summary>
	public static LevelConfig riggedLevelConfig = null; //Used when loading a level directly for designers

	public static bool showMapName = true;

	//WorldCell stuff
	private WorldCell worldCell = null;

	//Boss intro
	private BaseEnemy lastSpawnedBoss = null;

	//Touch ops
	private Vignette vignette = null;
	/// <summary>
	/// Holds the vignette intensity the scene was authored with; Awake forces the vignette to 1 and
	/// Start fades back to this value.
	/// </summary>
	private float vignetteIntensity = 0f;

	public Action<Vector2> onTouchDown = null;
	public Action<Vector2> onTouchUp = null;
	public Action<Vector2> onTouchDrag = null;

	//Support components
	public readonly List<BaseEnemy> activeEnemies = new List<BaseEnemy>();
	public readonly List<BaseSupport> activeSupport = new List<BaseSupport>();
	private readonly List<IngameChestObject> activeLoot = new List<IngameChestObject>();

	public bool tapOutsideToShowBase = true;

	private readonly UIQueue uiQueue = new UIQueue();

	private LevelConfig currLevelConfig = null;
	private bool touchedScreen = false;
	/// <summary>
	/// The Tappable that received the current touch-down; while it is set, up and move events go to
	/// it instead of the onTouch callbacks.
	/// </summary>
	private Tappable touchedDown = null;
	private State currentState = State.Map;

	public State CurrentState
	{
		get { return currentState; }
	}

	public Ship TheShip
	{
		get { return theShip; }
	}

	public WorldCell WorldCell
	{
		get { return worldCell; }
	}

	public string LocLevelName
	{
		get { return currLevelConfig != null ? currLevelConfig.locLevelName : string.Empty; } //eg "UI_LevelName_W1_5"
	}

	public LevelConfig CurrentLevelConfig
	{
		get { return currLevelConfig; }
	}

	//Pausing
	private bool isPaused = false;
	public bool IsPaused
	{
		get { return isPaused; }
	}

	private float unpausedTime = 0f;

	/// <summary>
	/// Only acts when the counter and the flag disagree, so EventBus Pause or Resume fires once per
	/// transition and not once per StartPause call. The flag is updated even when there is no
	/// EventBus.
	/// </summary>
	private void CheckPause()
	{
		if (pauseCounter > 0 != isPaused)
		{
			isPaused = pauseCounter > 0;

			EventBus eventBus = EventBus.Instance;
			if (null == eventBus)
				return;

			if (isPaused)
				eventBus.Pause();
			else
				eventBus.Resume();
		}
	}

	//Even though pausing is done Globally via EventBus.Pause and EventBus.Resume
	//WE cant pause Level.cs from its own Level.EventBus.Pause because there are 
	//granular conditions when it will crash Ship Unity coroutines
	private int pauseCounter = 0;
	/// <summary>
	/// Calls nest: two StartPause calls followed by one EndPause leave the counter at 1 and the
	/// level still paused.
	/// </summary>
	public void StartPause()
	{
		pauseCounter++;
		CheckPause();
	}

	public void EndPause()
	{
		// The counter never goes below zero, so an extra EndPause cannot cause a later StartPause
		// to be swallowed.
		if (pauseCounter > 0)
			pauseCounter--;
		CheckPause();
	}

	public float UnpausedTime
	{
		get { return unpausedTime; }
	}

	public BaseEnemy LastSpawnedBoss
	{
		get { return lastSpawnedBoss; }
	}

	#region Unity messages

	private void Awake()
	{
		current = this;

		EventBus eventBus = EventBus.Instance;
		if (eventBus != null)
		{
			EventBus.Instance.LevelAwake();
		}

		// The vignette is forced to full intensity here so the first rendered frame is covered
		// until Start fades it back.
		vignette = Camera.main.GetComponent<Vignette>();
		if (vignette != null)
		{
			vignetteIntensity = vignette.intensity;
			vignette.intensity = 1.0f;
		}

		// The static flag makes only the first Level of a session consume the captain's log here,
		// marked as not produced after a pause.
		if (checkCaptainsLog && eventBus != null)
		{
			ConsumeCaptainsLog(false);
			checkCaptainsLog = false;
		}

		//Level progression
		PlayerData playerData = PlayerData.Instance;
		if (playerData != null)
		{
			int currentGameLevel = playerData.GetCurrentGameLevel();
			// A rigged config from direct loading takes precedence over the progression lookup.
			currLevelConfig = riggedLevelConfig ?? AllLevelsConfig.GetInstance().GetConfig(currentGameLevel);
			riggedLevelConfig = null;
		}
	}

	private void OnDestroy()
	{
		current = null;
	}

	private void Start()
	{
		// Must run before the prestige spawn below, which parents to worldCell.PortNode.
		CreateWorldCell();

		GameplayTime.SetTimeScale(1f, false);

		CameraFadeInOut.DoFadeIn(vignetteIntensity, true, FadeInDone);

		//Level assets
		if (currLevelConfig != null)
		{
			AudioMgr audioMgr = AudioMgr.Instance;
			if (audioMgr != null)
			{
				AudioMgr.Instance.SetBGMusic(currLevelConfig.bgMusic, true);
				AudioMgr.Instance.PlaySFXLoop(currLevelConfig.ambientSfx);
			}
		}

		//UI operations
		StartCoroutine(UpdateUIQueueCR());

		//And ship operations
		if (theShip != null)
			theShip.Speed = GlobalConfig.GetInstance().shipNormalSpeed;

		EventBus eventBus = EventBus.Instance;
		if (eventBus != null)
			eventBus.GameplayStarted();

		//Spawn the prestige director at the port on tutorial levels
		int level = PlayerData.Instance.GetCurrentGameLevel();
		// Only levels at or below zero get the prestige director.
		if (level <= 0 && worldCell != null)
		{
			PrestigeConfig prestigeConfig = PrestigeConfig.GetInstance();
			if (prestigeConfig == null)
				return;

			if (prestigeConfig.prestigeObject == null)
				return;

			// It is placed and rotated to match the port node and parented under it, so it follows
			// the cell.
			PrestigeDirector prestigeDirector = Instantiate(prestigeConfig.prestigeObject);
			prestigeDirector.transform.SetParent(worldCell.PortNode);
			prestigeDirector.transform.position = worldCell.PortNode.position;
			prestigeDirector.transform.rotation = worldCell.PortNode.rotation;
		}

		//Report levels
		bfgGameReporting.logLevelStart(level.ToString());

		//New cloud state system: stage
		CloudSystem.OnNextStage();

		//Boss Countdown
		prevGoalProgress = GetGoalProgress();
	}

	/// <summary>
	/// Shows the captain's log on resume only when there are no boss tickets, the level is in Map
	/// state, the feature is unlocked, and either there is no CloudSystem or its cloud is enabled.
	/// The report is consumed with unpaused true, so the stage in progress counts one of the
	/// offline levels.
	/// </summary>
	private void OnUnpausedLogAvailable()
	{
		PlayerData playerData = PlayerData.Instance;
		if (null == playerData)
			return;

		if (playerData.consumables.bossTicketsLeft > 0)
			return;
	
		if (CurrentState != State.Map)
			return;

		if ((null != CloudSystem.Instance && !CloudSystem.Instance.IsCloudEnabled) || !playerData.IsFeatureUnlocked(PlayerFeature.CaptainLog))
			return;

		ConsumeCaptainsLog(true);
		if (captainsLogReport == null)
			return;

		// Unlike the fade-in path, this open passes waitForUIMgr as true.
		EnqueueUI(() => UICaptainsLog.Open(captainsLogReport), true, true);
	}

	private CaptainsLogReport captainsLogReport;
	private static bool checkCaptainsLog = true; //Only check the first time Level.cs is instantiated in each session

	//Changes PlayerData and CaptainsLog values on the base so they are not applied on pause
	private void ConsumeCaptainsLog(bool unpaused = false)
	{
		CaptainsLogSystem captainsLog = CaptainsLogSystem.Instance;
		if (captainsLog == null)
			return;

		captainsLogReport = captainsLog.GetReport();
		if (captainsLogReport == null)
			return;

		captainsLogReport.afterPause = unpaused;

		PlayerData playerData = PlayerData.Instance;
		if (playerData == null)
			return;

		//Note this is in seconds...
		playerData.captainsLogSeconds = 0;

		captainsLog.enabled = false;

		int currentLvl = playerData.GetCurrentGameLevel();
		bool progress = PlayerFeature.CaptainLogProgress.IsUnlocked();
		// LevelReached is set to the current level plus the levels completed offline, for example
		// 12 + 3 = 15, and only when the progress feature is unlocked. After a pause the end of
		// this stage counts the first of them.
		if (progress)
			playerData.stats.SetStat(StatType.LevelReached, StatScope.Adventure, currentLvl + captainsLogReport.levelsCompleted - (unpaused && captainsLogReport.levelsCompleted > 0 ? 1 : 0));

		if (captainsLogReport.crittersKilledPerLevel.Count > 0)
		{
			if (progress)
				playerData.stats.AlterStat(StatType.CrittersKilled, StatScope.Level, captainsLogReport.crittersKilledPerLevel.Last());
		}
	}

	private void OnCaptainsLogUIClosed(CaptainsLogReport report)
	{
		if (null == report)
			return;

		// Only a report produced on resume with completed levels ends this stage, unless the goal
		// check has ended it already. The first-launch report just displays.
		if (report.afterPause && report.levelsCompleted > 0 && currentState == State.Map)
			DoEndLevel();
	}

	#endregion

	/// <summary>
	/// Queues UIs in this order: captain's log, map name, then pending level-up and skill toasts,
	/// and finally raises the EventBus fade-in event. Here the log shows only when there is no
	/// CloudSystem or its cloud is disabled, the reverse of the resume path's cloud check.
	/// </summary>
	private void FadeInDone()
	{
		if (this.captainsLogReport != null && PlayerData.Instance.consumables.bossTicketsLeft <= 0 && CurrentState == State.Map)
		{
			if (null == CloudSystem.Instance || CloudSystem.Instance.IsCloudEnabled == false)
			{
				if (PlayerData.Instance.IsFeatureUnlocked(PlayerFeature.CaptainLog))
					EnqueueUI(() => UICaptainsLog.Open(this.captainsLogReport));
			}
		}

		if (showMapName)
			EnqueueUI(() => UIMapName.Open(LocLevelName), true);

		CheckPendingUIs();

		EventBus.Instance.FadeInDone();
	}

	/// <summary>
	/// The pending flags are read but not cleared here, and this also runs after a respawn, so
	/// toasts deferred during a boss fight appear once the level is back in Map state.
	/// </summary>
	private void CheckPendingUIs()
	{
		//If there was a levelup in the level, show in queue
		if (CurrentState == State.Map && PlayerData.Instance.xp.pendingLevelupToast)
		{
			Func<Canvas> levelupAction = delegate ()
			{
				return UILevelUpToast.Open(PlayerData.Instance.xp.level);
			};
			EnqueueUI(levelupAction, true);
		}

		//If there is a skill unlock pending in the level, show in queue
		string skillId = PlayerData.Instance.skills.skillToShowOnFadeIn;
		if (CurrentState == State.Map && !string.IsNullOrEmpty(skillId))
		{
			SkillConfig skill = SkillLinesConfig.GetInstance().GetSkill(skillId);
			if (skill != null)
			{
				Func<Canvas> unlockAction = delegate ()
				{
					return UISkillUnlock.Open(skill);
				};
				EnqueueUI(unlockAction, true);
			}
		}
	}

	/// <summary>
	/// If EventBus is missing at enable time nothing is subscribed; this list must stay paired with
	/// OnDisable so handlers are not left on the bus after the level goes away.
	/// </summary>
	private void OnEnable()
	{
		EventBus eventBus = EventBus.Instance;
		if (eventBus == null)
			return;

		eventBus.OnLevelGoalReached += OnLevelGoalReached;
		eventBus.OnChestOpenRewardsEnd += OnLootCollected;
		eventBus.OnLootSpawned += OnLootSpawned;
		eventBus.OnEnemySpawned += OnEnemySpawned;
		eventBus.OnEnemyDestroyed += OnEnemyDestroyed;
		eventBus.OnSupportSpawned += OnSupportSpawned;
		eventBus.OnSupportDestroyed += OnSupportDestroyed;
		eventBus.OnBossSummoned += OnBossSummoned;
		eventBus.OnBossSpawned += OnBossSpawned;
		eventBus.OnBossIntroCameraReady += OnBossIntroCameraReady;
		eventBus.OnBossDestroyed += OnBossDestroyed;
		eventBus.OnSplashExplosion += OnSplashExplosion;
		eventBus.OnSpawnPointUnTriggered += SpawnPointUnTriggered;
		eventBus.OnRespawnPlayer += OnRespawnPlayer;
		eventBus.OnPrestigeTriggered += OnPrestigeTriggered;
		eventBus.OnCrewUnlocked += OnCrewUnlocked;
		eventBus.OnActorDied += OnActorDied;
		eventBus.OnUnpausedLogAvailable += OnUnpausedLogAvailable;
		eventBus.OnSkillUnlocked += OnSkillUnlocked;
		eventBus.OnPlayerLevelUp += OnPlayerLevelUp;
		eventBus.OnPlayerDataReloaded += OnPlayerDataReloaded;
		eventBus.OnCaptainsLogUIClosed += OnCaptainsLogUIClosed;
	}

	private void OnDisable()
	{
		EventBus eventBus = EventBus.Instance;
		if (eventBus == null)
			return;

		eventBus.OnLevelGoalReached -= OnLevelGoalReached;
		eventBus.OnChestOpenRewardsEnd -= OnLootCollected;
		eventBus.OnLootSpawned -= OnLootSpawned;
		eventBus.OnEnemySpawned -= OnEnemySpawned;
		eventBus.OnEnemyDestroyed -= OnEnemyDestroyed;
		eventBus.OnSupportSpawned -= OnSupportSpawned;
		eventBus.OnSupportDestroyed -= OnSupportDestroyed;
		eventBus.OnBossSummoned -= OnBossSummoned;
		eventBus.OnBossSpawned -= OnBossSpawned;
		eventBus.OnBossIntroCameraReady -= OnBossIntroCameraReady;
		eventBus.OnBossDestroyed -= OnBossDestroyed;
		eventBus.OnSplashExplosion -= OnSplashExplosion;
		eventBus.OnSpawnPointUnTriggered -= SpawnPointUnTriggered;
		eventBus.OnRespawnPlayer -= OnRespawnPlayer;
		eventBus.OnPrestigeTriggered -= OnPrestigeTriggered;
		eventBus.OnCrewUnlocked -= OnCrewUnlocked;
		eventBus.OnActorDied -= OnActorDied;
		eventBus.OnUnpausedLogAvailable -= OnUnpausedLogAvailable;
		eventBus.OnSkillUnlocked -= OnSkillUnlocked;
		eventBus.OnPlayerLevelUp -= OnPlayerLevelUp;
		eventBus.OnPlayerDataReloaded -= OnPlayerDataReloaded;
		eventBus.OnCaptainsLogUIClosed -= OnCaptainsLogUIClosed;
	}

	/// <summary>
	/// Returning to the app resets the static review flag, so the rating prompt may be offered
	/// again in the new session.
	/// </summary>
	private void OnApplicationPause(bool pause)
	{
		if (!pause)
			reviewShownInSession = false;
	}

	private static bool reviewShownInSession = false;

	#region UI queue

	/// <summary>
	/// A thin wrapper; the flags are passed straight to the UIQueue.
	/// </summary>
	public void EnqueueUI(Func<Canvas> openAction, bool dontCloseAll = false, bool waitForUIMgr = false)
	{
		if (uiQueue == null)
			return;

		uiQueue.EnqueueUI(openAction, dontCloseAll, waitForUIMgr);
	}

	#endregion

	private void Update()
	{
		// Accumulates only while not paused, giving a play-time clock that excludes pauses.
		if (isPaused == false)
			unpausedTime += Time.deltaTime;

		// All three checks are independent, so a press can fire both down and move in the same
		// frame. Input over a UI element is ignored.
		if (InputMgr.GetMouseButtonDown(0) && !InputMgr.IsPointerOverGameObject)
			HandleTouchDown();
		if (InputMgr.GetMouseButtonUp(0) && !InputMgr.IsPointerOverGameObject)
			HandleTouchUp();
		if (InputMgr.GetMouseButton(0) && !InputMgr.IsPointerOverGameObject)
			HandleTouchMove();

		if (currLevelConfig == null)
			return;

		// With no boss, LevelGoalReached fires and its handler moves the state out of Map, which
		// stops repeats. With an active ship storm, the boss is summoned directly. Otherwise
		// BossAvailable fires only on the crossing frame: previous 0.95 and current 1.0 fires
		// once, and the next frame previous is 1.0 so it does not fire again.
		if (currentState == State.Map && GetGoalProgress() >= 1f)
		{
			if (currLevelConfig.hasBoss == false)
			{
				EventBus.Instance.LevelGoalReached();
			}
			else if (PlayerData.Instance.consumables.HasActiveOfType(ConsumableInfo.Type.ShipStorm))
			{
				EventBus.Instance.BossSummoned();
			}
			else if (0f <= prevGoalProgress && prevGoalProgress < 1f)
			{
				EventBus.Instance.BossAvailable();
			}
		}

		prevGoalProgress = GetGoalProgress();
	}

	/// <summary>
	/// Pumps the UI queue once per frame for as long as the coroutine runs; DoCompleteLevelCR
	/// relies on this to drain the queue.
	/// </summary>
	public IEnumerator UpdateUIQueueCR()
	{
		while (true)
		{
			uiQueue.Update();
			yield return null;
		}
	}

	#region Enemies

	/// <summary>
	/// Appends to outList without clearing it, skipping null and dead enemies. The distance test is
	/// inclusive, so an enemy exactly at the radius is collected.
	/// </summary>
	public void CollectNearbyEnemies(List<BaseEnemy> outList, Vector3 position, float radius)
	{
		for (int i = 0; i < activeEnemies.Count; ++i)
		{
			BaseEnemy enemy = activeEnemies[i];

			if (null == enemy)
				continue;
			if (false == enemy.Actor.IsAlive)
				continue;

			if (Vector3.Distance(position, enemy.transform.position) > radius)
				continue;

			outList.Add(enemy);
		}
	}

	/// <summary>
	/// Because of &lt;=, maxRadius is inclusive and on equal distances the later enemy in the list
	/// wins. Returns null when no enemy is within range. Unlike CollectNearbyEnemies, dead enemies
	/// are not skipped.
	/// </summary>
	public BaseEnemy NearestEnemy(Vector3 position, float maxRadius = float.PositiveInfinity)
	{
		BaseEnemy best = null;
		float bestDist = maxRadius;

		foreach (BaseEnemy enemy in activeEnemies)
		{
			float dist = Vector3.Distance(enemy.transform.position, position);
			if (dist <= bestDist)
			{
				best = enemy;
				bestDist = dist;
			}
		}

		return best;
	}

	#endregion

	/// <summary>
	/// Appends only chests from the current SpawnSystem whose lock type is Locked and that are
	/// within the radius.
	/// </summary>
	public void CollectNearbyCrates(List<IngameChestObject> outList, Vector3 position, float radius)
	{
		for (int i = 0; i < SpawnSystem.Current.chestSpawns.Count; ++i)
		{
			IngameChestObject c = SpawnSystem.Current.chestSpawns[i];
			if (c.Preset.LockType != PlayerChest.LockType.Locked)
				continue;

			if (Vector3.Distance(c.transform.position, position) > radius)
				continue;

			outList.Add(c);
		}
	}

	private void HandleTouchDown()
	{
		Ray mouseRay = Camera.main.ScreenPointToRay(InputMgr.mousePosition);

		// Closes every UI except the two named ones, so a tap on the world dismisses open panels.
		if (tapOutsideToShowBase)
			UIMgr.CloseAll(new string[] { "UIDialogue", "UINoRepairTransition" });

		// Cleared on every touch and set when the ray hits an object with a Tappable. This decides
		// who gets the matching up and move calls.
		touchedDown = null;
		RaycastHit hit;
		if (Physics.Raycast(mouseRay, out hit))
		{
			touchedDown = hit.collider.GetComponent<Tappable>();
			if (touchedDown != null)
				touchedDown.HandleTouchDown(InputMgr.mousePosition);
		}

		//If no Tappable was found, check onTouch
		if (touchedDown == null && onTouchDown != null)
		{
			// This flag gates onTouchUp and onTouchDrag, so those callbacks only fire after a
			// touch-down reached the screen callback.
			touchedScreen = true;
			onTouchDown.Invoke(InputMgr.mousePosition);
		}
	}

	private void HandleTouchUp()
	{
		if (touchedDown != null)
		{
			touchedDown.HandleTouchUp(InputMgr.mousePosition);
		}
		else
		{
			if (onTouchUp != null && touchedScreen == true)
				onTouchUp(InputMgr.mousePosition);
		}
	}

	private void HandleTouchMove()
	{
		if (touchedDown != null)
		{
			// A Tappable returns false to release the touch; after that, moves fall through to
			// onTouchDrag.
			if (touchedDown.HandleTouchMove(InputMgr.mousePosition) == false)
				touchedDown = null;
		}
		else
		{
			if (onTouchDrag != null && touchedScreen == true)
				onTouchDrag(InputMgr.mousePosition);
		}
	}

	private void CreateWorldCell()
	{
		if (currLevelConfig == null)
			return;

		// The cell prefab is instantiated at the world origin, and the ship is started inside it.
		WorldCell cell = currLevelConfig.GetCell();
		worldCell = Instantiate(cell);
		worldCell.transform.position = Vector3.zero;
		
		if (theShip != null)
			theShip.StartCell(worldCell);
	}

	#region Boss actions

	public LevelGoal GetGoalInfo()
	{
		if (currLevelConfig == null)
			return null;

		return LevelGoalsConfig.GetInstance().Get(currLevelConfig.goalType);
	}

	public int GetGoalValue()
	{
		if (currLevelConfig == null)
			return 0;

		return currLevelConfig.goalValue;
	}

	private float prevGoalProgress = 0;

	/// <summary>
	/// Returns the goal stat divided by the goal value, for example 30 of 40 gives 0.75. The value
	/// is not clamped and can go above 1 once the stat passes the goal.
	/// </summary>
	public float GetGoalProgress()
	{
		if (currLevelConfig == null)
			return 0;

		PlayerData playerData = PlayerData.Instance;
		int cur = playerData.stats.GetStat(currLevelConfig.goalType);
		int goal = currLevelConfig.goalValue;
		return (float)cur / (float)goal;
	}

	public bool HasBoss()
	{
		if (currLevelConfig == null)
			return false;

		return currLevelConfig.hasBoss;
	}

	//Just equal to progress >= 1
	public bool IsBossAvailable()
	{
		if (currentState != State.Map)
			return false;

		if (currLevelConfig == null)
			return false;

		if (currLevelConfig.hasBoss == false)
			return false;

		return GetGoalProgress() >= 1f;
	}

	//Only used internally to check whether to spawn more enemies
	public bool IsNormalSpawnAllowed()
	{
		// Because of the enum order this is true only in Map state.
		return currentState < State.BossSummoned;
	}

	//Only checks if the UI card to summon the boss has been presented
	//Use IsBossAvailable to check if you spawn is possible. Use this for UI update purposes instead
	public bool IsBossSummoned()
	{
		return (currentState == State.BossSummoned);
	}

	public bool IsPlayModeActive()
	{
		return (currentState == State.Map);
	}

	public bool IsBossModeActive()
	{
		return currentState == State.BossSummoned || currentState == State.BossSpawned;
	}

	/// <summary>
	/// Only a summon from Map takes effect; repeated events, such as those raised each frame during
	/// a ship storm, are ignored once the state has changed.
	/// </summary>
	public void OnBossSummoned()
	{
		if (currentState != State.Map)
			return;

		currentState = State.BossSummoned;

		ForceKillEnemies();
	}

	private void OnLevelGoalReached()
	{
		StopShip();

		ForceKillEnemies(); //Shoudnt really be necessary, but just in case some did spawn

		// If chests are still on the map, the level waits; OnLootCollected ends it when the last
		// one is collected.
		if (activeLoot.Count > 0)
			currentState = State.WaitingEndLoot;
		else
			DoEndLevel();
	}

	private void DoEndLevel()
	{
		// The state is set to Completed before the event is raised, so handlers and the rating
		// callbacks see the level as finished and do not end it again.
		currentState = State.Completed;

		EventBus.Instance.LevelCompleted();

		StartCoroutine(DoCompleteLevelCR());
	}

	private IEnumerator DoCompleteLevelCR()
	{
		// Waits until every queued toast or dialog has been shown before the scene is left.
		yield return new WaitUntil(uiQueue.IsEmpty);
		StartLoadNextLevel();
	}

	#endregion

	private void OnPlayerDataReloaded()
	{
		UIMgr.Open("UIAdPending", false);
		SceneMgr.Instance.Load("Reloader");
		// Disabling the component stops Update from checking goals while the Reloader scene loads.
		enabled = false;
	}

	public void StartLoadNextLevel()
	{
		// UI interaction is switched off before the fade so no button can act during the
		// transition.
		EnableUI(false);
		CameraFadeInOut.DoFadeOut(LoadNextLevel);
	}

	private void LoadNextLevel()
	{
		bfgGameReporting.logLevelFinished(PlayerData.Instance.GetCurrentGameLevel().ToString());

		EventBus.Instance.BeforeNextLevelLoad();

		// Reloading the Level scene creates a new Level, whose Awake reads the player's current
		// game level again.
		SceneMgr.Instance.Load("Level");
	}

	#region Chest/IAP

	private void OnLootSpawned(IngameChestObject chestObject)
	{
		if (chestObject == null)
			return;

		activeLoot.Add(chestObject);
	}

	/// <summary>
	/// Ending the level is triggered only by the last chest when the level is waiting for loot. If
	/// the review prompt may be shown, the level end is deferred to the rating flow instead of
	/// happening here.
	/// </summary>
	private void OnLootCollected(IngameChestObject chestObj, Reward reward)
	{
		activeLoot.Remove(chestObj);

		if (activeLoot.Count == 0 && currentState == State.WaitingEndLoot)
		{
			if (PlayerData.Instance.IsFeatureUnlocked(PlayerFeature.ReviewPrompt) &&
				bfgRating.canShowMainMenuRateButton() &&
				!reviewShownInSession)
			{
				NotificationCenter.Instance.AddObserver(OnRatingAlertOpened, "BFGRATING_NOTIFICATION_RATING_ALERT_OPENED");
				// Started by name so OnRatingAlertOpened can stop it with StopCoroutine by the
				// same name.
				StartCoroutine("RatingPromptWait");
				bfgRating.userDidSignificantEvent();

				reviewShownInSession = true;
			}
			else
				DoEndLevel();
		}
	}

	/// <summary>
	/// Gives the rating alert 20 frames to open; if it does not, the observers are removed and the
	/// level ends anyway.
	/// </summary>
	private IEnumerator RatingPromptWait()
	{
		for (int frame = 0; frame < 20; frame++)
			yield return new WaitForEndOfFrame();

		NotificationCenter.Instance.RemoveObserver(OnRatingAlertOpened, "BFGRATING_NOTIFICATION_RATING_ALERT_OPENED");
		NotificationCenter.Instance.RemoveObserver(OnRatingAlertClosed, "BFGRATING_NOTIFICATION_RATING_ALERT_CLOSED");

		DoEndLevel();
	}

	/// <summary>
	/// Once the alert opens, the fallback timer is cancelled, and the level end now waits for the
	/// alert to close.
	/// </summary>
	private void OnRatingAlertOpened(string arg)
	{
		StopCoroutine("RatingPromptWait");

		NotificationCenter.Instance.RemoveObserver(OnRatingAlertOpened, "BFGRATING_NOTIFICATION_RATING_ALERT_OPENED");
		NotificationCenter.Instance.AddObserver(OnRatingAlertClosed, "BFGRATING_NOTIFICATION_RATING_ALERT_CLOSED");
	}

	private void OnRatingAlertClosed(string arg)
	{
		NotificationCenter.Instance.RemoveObserver(OnRatingAlertClosed, "BFGRATING_NOTIFICATION_RATING_ALERT_CLOSED");

		// The incentive chest is granted only once per player, tracked by the currency flag.
		if (!PlayerData.Instance.currency.hasReceivedRatingGems)
		{
			ChestTierInfo tier = GlobalConfig.GetInstance().incentiveChest;
			PlayerChest chest = new PlayerChest
			{
				lockType = PlayerChest.LockType.Unlocked,
				tierId = tier.id
			};

			EventBus.Instance.StashChestOpen(chest, ChestFlow.Rating);

			PlayerData.Instance.currency.hasReceivedRatingGems = true;
		}

		// Guards against ending the level twice if it was already completed by another path.
		if (currentState == State.Completed)
			return;

		DoEndLevel();
	}

	private IEnumerator ResumeFromRatingPrompt()
	{
		yield return new WaitForSecondsRealtime(2f);
		if (currentState == State.Completed)
			yield break;

		DoEndLevel();
	}

	#endregion

	#region Boss status

	private void OnEnemySpawned(BaseEnemy enemy)
	{
		if (enemy == null)
			return;

		activeEnemies.Add(enemy);
	}

	private void OnEnemyDestroyed(BaseEnemy enemy)
	{
		activeEnemies.Remove(enemy);
	}

	#endregion

	#region Support

	private void OnSupportSpawned(BaseSupport support)
	{
		if (support == null)
			return;

		activeSupport.Add(support);
	}

	private void OnSupportDestroyed(BaseSupport support)
	{
		activeSupport.Remove(support);
	}

	#endregion

	/// <summary>
	/// The boss is added to activeEnemies so splash damage, nearest-enemy queries and force kills
	/// include it.
	/// </summary>
	private void OnBossSpawned(BaseEnemy enemy)
	{
		if (enemy == null)
			return;

		currentState = State.BossSpawned;
		activeEnemies.Add(enemy);
		lastSpawnedBoss = enemy;

		//Never show a boss intro on ship storm
		if (false == PlayerData.Instance.consumables.HasActiveOfType(ConsumableInfo.Type.ShipStorm))
		{
			EventBus.Instance.StartBossIntro(enemy);
		}
	}

	private void OnBossIntroCameraReady()
	{
		if (lastSpawnedBoss == null)
			return;

		EnqueueUI(() => UIBossName.Open(lastSpawnedBoss.RolledNameLoc));
	}

	private void SpawnPointUnTriggered(SpawnPoint point)
	{
		if (point == null)
			return;

		// When the boss spawn point untriggers while its spawned object is still set, the state
		// drops back to BossSummoned.
		if (currentState == State.BossSpawned && point.spawnType == SpawnType.Boss && point.Spawned != null)
			currentState = State.BossSummoned;
	}

	private void OnActorDied(Actor actor, Actor killer, IngameSkill skill, bool forced)
	{
		if (actor == null)
			return;

		if (actor.Type != ActorType.Boss)
			return;

		StopShip();
	}

	/// <summary>
	/// The level then waits for loot, and OnLootCollected ends it. Remaining enemies are killed and
	/// the ship AI is stopped.
	/// </summary>
	private void OnBossDestroyed(BaseEnemy enemy)
	{
		currentState = State.WaitingEndLoot;

		activeEnemies.Remove(enemy);
		ForceKillEnemies();
		StopShip();

		if (currLevelConfig != null)
			AudioMgr.Instance.PlaySting(currLevelConfig.bossDefeatSting);
	}

	/// <summary>
	/// Revives are ignored; only a full respawn resets the level.
	/// </summary>
	private void OnRespawnPlayer(bool revive)
	{
		if (revive)
			return;

		if (IsBossModeActive())
		{
			// In boss mode the enemy list is emptied, so the refill loop below only affects
			// enemies during normal play.
			activeEnemies.Clear();
		}

		// States before WaitingEndLoot return to Map with normal ship speed; a level that is
		// already finishing keeps its state.
		if (currentState < State.WaitingEndLoot)
		{
			currentState = State.Map;

			if (theShip != null)
				theShip.Speed = GlobalConfig.GetInstance().shipNormalSpeed;
		}

		foreach (BaseEnemy activeEnemy in activeEnemies)
		{
			if (!activeEnemy.Actor.IsAlive) continue;

			activeEnemy.Actor.RefillHP();
		}

		CheckPendingUIs();
	}

	private void OnPrestigeTriggered(int level)
	{
		StopShip();
		ForceKillEnemies();
	}

	private void StopShip()
	{
		if (theShip != null)
			theShip.DisableAI();
	}
	
	/// <summary>
	/// Toggles only canvas groups whose interactable flag differs, sending OnGainFocus or
	/// OnLoseFocus just on a real change.
	/// </summary>
	private void EnableUI(bool enable)
	{
		CanvasGroup[] canvasGroups = FindObjectsOfType<CanvasGroup>();
		if (canvasGroups != null)
		{
			foreach (CanvasGroup canvasGroup in canvasGroups)
			{
				if (canvasGroup == null)
					continue;

				if (canvasGroup.interactable != enable)
				{
					canvasGroup.interactable = enable;
					canvasGroup.gameObject.SendMessage(enable ? "OnGainFocus" : "OnLoseFocus", SendMessageOptions.DontRequireReceiver);
				}
			}
		}
		UIMgr.EnableAll(enable);
	}

	private void ForceKillEnemies()
	{
		// Only enemies that are still alive are killed, so already dead ones do not receive a
		// second Kill.
		foreach (BaseEnemy enemy in activeEnemies.Where(enemy => enemy.Actor.IsAlive))
		{
			enemy.Kill();
		}
	}

	/// <summary>
	/// Reused for every explosion so splash and push-back queries do not allocate a new list each
	/// time; it is cleared before each use.
	/// </summary>
	private readonly List<BaseEnemy> enemiesBuffer = new List<BaseEnemy>(); 

	private void OnSplashExplosion(Actor source, Vector3 position, IngameSkill skill, Actor directHitTarget, SplashOverrides overrides)
	{
		// When a skill is given, its damage is used; otherwise the player skill damage is
		// calculated. Non-null overrides replace each of the skill's splash and push-back settings
		// below.
		float damage = skill == null ? IngameSkill.CalcPlayerSkillDamage() : skill.GetDamage();
		bool isAuto = skill != null && skill.IsAuto;

		if (skill == null && overrides == null)
			return;

		//SPLASH DAMAGE
		float splashRadius = overrides == null ? skill.Config.splashRadius : overrides.splashRadius;
		float splashDamagePercent = overrides == null ? skill.Config.splashDamagePercent : overrides.splashDamagePercent;
		bool pushBack = overrides == null ? skill.Config.pushBack : overrides.pushBack;
		float pushBackRadius = overrides == null ? skill.Config.pushBackRadius : overrides.pushBackRadius;
		float pushBackForce = overrides == null ? skill.Config.pushBackForce : overrides.pushBackForce;


		if (splashRadius > 0)
		{
			// For example, damage 200 with a splash percent of 0.25 gives 50, before any perk
			// adjustment from the source.
			float splashDamage = damage * splashDamagePercent;
			if (source != null && source.PerksSystem != null)
				splashDamage = source.PerksSystem.ModifyDamageOut(splashDamage, isAuto);

			enemiesBuffer.Clear();
			CollectNearbyEnemies(enemiesBuffer, position, splashRadius);
			for (int i = 0; i < enemiesBuffer.Count; i++)
			{
				BaseEnemy enemy = enemiesBuffer[i];
				// The directly hit target is excluded so it is not damaged a second time by the
				// splash.
				if (enemy.Actor == directHitTarget)
					continue;

				enemy.Actor.Hit(source, splashDamage, skill);
			}
		}

		if (pushBack)
		{
			enemiesBuffer.Clear();
			CollectNearbyEnemies(enemiesBuffer, position, pushBackRadius);
			// Push-back has no such exclusion: every collected enemy, the direct target included,
			// is pushed away from the blast point and stunned for 1.
			for (int i = 0; i < enemiesBuffer.Count; i++)
			{
				BaseEnemy enemy = enemiesBuffer[i];
				enemy.Actor.Mover.PushBack(pushBackForce, position, pushBackRadius);
				enemy.Actor.Stun(1);
			}
		}

		if (skill != null && skill.Config.cameraShake) HSUtil.ShakeMainCamera(1f, 1);
	}

	private void OnCrewUnlocked(PlayerCrew playerCrew)
	{
		if (playerCrew == null)
			return;

		EnqueueUI(() => UICrewJoins.Open(playerCrew.Info));
	}

	private void OnSkillUnlocked(string lineId, int skillNum)
	{
		SkillLineInfo skillsLine = SkillLinesConfig.GetInstance().GetInfo(lineId);
		if (skillsLine == null)
			return;

		SkillConfig skill = skillsLine.GetConfig(skillNum);
		if (skill == null)
			return;

		// If the boss has spawned or the level is ending, push a toast when we get back to adventure mode
		if (currentState >= State.BossSpawned)
		{
			PlayerData.Instance.skills.skillToShowOnFadeIn = skill.id;
			return;
		}

		EnqueueUI(() => UISkillUnlock.Open(skill), true);
	}

	private void OnPlayerLevelUp()
	{
		//If level up after the boss spawned, save to queue at end of level
		if (currentState >= State.BossSpawned)
		{
			PlayerData.Instance.xp.pendingLevelupToast = true;
		}
		else
		{
			Func<Canvas> levelupAction = delegate ()
			{
				return UILevelUpToast.Open(PlayerData.Instance.xp.level);
			};
			EnqueueUI(levelupAction, true);
		}
	}
}
