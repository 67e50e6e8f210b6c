/*
 * Runs and configures skills for actors. IngameSkill wraps one SkillConfig for an owner actor and
 * tracks a list of charges by their last use time on the level's unpaused clock. Execute uses up
 * the first available charge and starts ExecuteCR on the owner, which plays melee or runs
 * ShootCannons volleys. DoSpawnsCR places spawns at the start of ExecuteCR or later through
 * MeleeDamageDealt. Update must run to refresh the scaled cooldown that every availability query
 * reads. PlayerSkills keeps the player's slots, each pointing by id at a SkillLineInfo in the
 * SkillLinesConfig loaded from Resources.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Torrobex.Game;
using UnityEngine;

public class IngameSkill
{
	private readonly Actor ownerActor;

	private readonly SkillConfig config;

	private readonly bool isAuto;

	/// <summary>
	/// Cooldown length of each charge. The constructor sets it to the raw config.duration, and
	/// Update replaces it with the value scaled by slowdown and perks.
	/// </summary>
	private float cachedDuration;

	/// <summary>
	/// Looked up lazily by config.meleeFront. Unity treats a destroyed object as null, so the
	/// lookup is repeated while the cached value is missing or destroyed.
	/// </summary>
	private GameObject meleeFrontCached;

	/// <summary>
	/// Holds one entry per config.chargesCount. The list stays empty when the config is null.
	/// </summary>
	private List<SkillCharge> charges = new List<SkillCharge>();

	public Actor OwnerActor
	{
		get
		{
			return ownerActor;
		}
	}

	public SkillConfig Config
	{
		get
		{
			return config;
		}
	}

	public bool ForceCrit { get; set; }

	public bool PerksHitDone { get; set; }

	public float CurrentDuration
	{
		get
		{
			return cachedDuration;
		}
	}

	public GameObject MeleeFront
	{
		get
		{
			if (meleeFrontCached == null)
			{
				meleeFrontCached = Util.Find(ownerActor.gameObject, config.meleeFront);
			}
			return meleeFrontCached;
		}
	}

	/// <summary>
	/// Counts the charges that SkillCharge.IsAvailable accepts for the current cached duration.
	/// </summary>
	public int AvailableChargesCount
	{
		get
		{
			float currDuration = cachedDuration;
			int count = 0;
			for (int i = 0; i < charges.Count; i++)
			{
				SkillCharge skillCharge = charges[i];
				if (skillCharge.IsAvailable(currDuration))
				{
					count++;
				}
			}
			return count;
		}
	}

	public bool IsChargeAvailable
	{
		get
		{
			float currDuration = cachedDuration;
			for (int i = 0; i < charges.Count; i++)
			{
				SkillCharge skillCharge = charges[i];
				if (skillCharge.IsAvailable(currDuration))
				{
					return true;
				}
			}
			return false;
		}
	}

	/// <summary>
	/// Is true for an empty charge list, so a skill with a null config always counts as fully
	/// ready.
	/// </summary>
	public bool IsAllChargesAvailable
	{
		get
		{
			float currDuration = cachedDuration;
			for (int i = 0; i < charges.Count; i++)
			{
				SkillCharge skillCharge = charges[i];
				if (!skillCharge.IsAvailable(currDuration))
				{
					return false;
				}
			}
			return true;
		}
	}

	public bool IsAuto
	{
		get
		{
			return isAuto;
		}
	}

	public List<SkillCharge> Charges
	{
		get
		{
			return charges;
		}
	}

	/// <summary>
	/// Gives the fraction of the cooldown still left on the soonest-ready charge, clamped to 0..1.
	/// For example, with a duration of 10 and 6 s left, Progress is 0.6.
	/// </summary>
	public float Progress
	{
		get
		{
			if (config == null)
			{
				return 0f;
			}
			if (IsAllChargesAvailable)
			{
				return 0f;
			}
			return Mathf.Clamp(MinCooldownTimeLeft / cachedDuration, 0f, 1f);
		}
	}

	/// <summary>
	/// Gives the shortest remaining cooldown among the charges that are not available. Available
	/// charges are skipped.
	/// </summary>
	public float MinCooldownTimeLeft
	{
		get
		{
			if (config == null)
			{
				return 0f;
			}
			if (IsAllChargesAvailable)
			{
				return 0f;
			}
			float currDuration = cachedDuration;
			float minTimeLeft = float.MaxValue;
			float unpausedTime = Level.current.UnpausedTime;
			for (int i = 0; i < charges.Count; i++)
			{
				SkillCharge skillCharge = charges[i];
				if (skillCharge.IsAvailable(currDuration))
				{
					continue;
				}
				// Remaining time is the duration minus the time elapsed since use. For example, a
				// duration of 10, a clock at 25 and a usedTime of 19 give 10 - 6 = 4.
				float timeLeft = currDuration - (unpausedTime - skillCharge.usedTime);
				if (timeLeft < minTimeLeft)
				{
					minTimeLeft = timeLeft;
				}
			}
			return minTimeLeft;
		}
	}

	public IngameSkill(Actor actor, SkillConfig skillConfig, bool autoSkill)
	{
		ownerActor = actor;
		config = skillConfig;
		isAuto = autoSkill;
		// A null skillConfig produces a skill with no charges and no duration.
		cachedDuration = ((skillConfig != null) ? config.duration : 0f);
		if (skillConfig != null)
		{
			for (int i = 0; i < config.chargesCount; i++)
			{
				charges.Add(new SkillCharge());
			}
		}
	}

	/// <summary>
	/// Recomputes the duration on each call, so changes to SkillSlowdown or perks reach the
	/// cooldown checks.
	/// </summary>
	public void Update()
	{
		cachedDuration = CalcDuration();
	}

	/// <summary>
	/// Returns false when no charge is free. The chosen charge is stamped with the current time
	/// before the owner check. The return value is true only when a config exists and it plays
	/// animations.
	/// </summary>
	public bool Execute(Actor target)
	{
		SkillCharge skillCharge = FindAvailableCharge();
		if (skillCharge == null)
		{
			return false;
		}
		skillCharge.usedTime = Level.current.UnpausedTime;
		if (ownerActor == null)
		{
			return false;
		}
		PerksHitDone = false;
		// Stopping the running execution first means each actor has at most one skill execution
		// coroutine, and the new one replaces the old.
		if (ownerActor.SkillExecutionCR != null)
		{
			ownerActor.StopCoroutine(ownerActor.SkillExecutionCR);
			ownerActor.SkillExecutionCR = null;
		}
		ownerActor.SkillExecutionCR = ownerActor.StartCoroutine(ExecuteCR(target));
		return config != null && !config.noAnimations;
	}

	/// <summary>
	/// Moving usedTime earlier makes each charge look as if it was used sooner. For example, 6 s
	/// left minus a 2 s speedup leaves 4 s.
	/// </summary>
	public void SpeedupCooldown(float seconds)
	{
		foreach (SkillCharge charge in charges)
		{
			charge.usedTime -= seconds;
		}
	}

	private SkillCharge FindAvailableCharge()
	{
		// Returns the first available charge in list order, or null.
		return charges.FirstOrDefault((SkillCharge x) => x.IsAvailable(cachedDuration));
	}

	public float GetLatestUseTime()
	{
		// Enumerable.Max throws on an empty sequence, so this needs at least one charge.
		return charges.Max((SkillCharge x) => x.usedTime);
	}

	public void ForceUsedTime(float time)
	{
		foreach (SkillCharge charge in charges)
		{
			charge.usedTime = time;
		}
	}

	/// <summary>
	/// Merges by index and keeps the later use time of each pair, so a merge never makes a charge
	/// ready sooner. Extra entries in either list are ignored.
	/// </summary>
	public void ApplyUsedTimes(List<SkillCharge> newCharges)
	{
		if (newCharges == null)
		{
			return;
		}
		for (int i = 0; i < charges.Count; i++)
		{
			if (i >= newCharges.Count)
			{
				break;
			}
			charges[i].usedTime = Mathf.Max(charges[i].usedTime, newCharges[i].usedTime);
		}
	}

	private IEnumerator ExecuteCR(Actor target)
	{
		if (config == null)
		{
			ownerActor.SkillExecutionCR = null;
		}
		else
		{
			// Immediate spawns start as a separate coroutine and are not awaited, so they run
			// alongside the volleys.
			if (config.spawnWhen == SpawnMoment.Immidiate)
			{
				ownerActor.StartCoroutine(DoSpawnsCR(target));
			}
			for (int v = 0; v < config.multipleCount; v++)
			{
				// Spreads the repeats evenly around zero. For example, multipleCount 3 and
				// maxSpread 2 give -2, 0 and 2.
				float distanceAdjust = config.maxSpread * (v - (config.multipleCount - 1f) / 2f);
				switch (config.skillType)
				{
				case SkillType.Melee:
					if (!config.noAnimations)
					{
						ownerActor.PlayMelee(config.meleeIdx);
					}
					else
					{
						// Without an animation, the execution moment is raised here at once and
						// does not wait for an animation.
						EventBus.Instance.SkillExecutionMoment(ownerActor, target, this);
					}
					AudioMgr.Instance.PlaySFX(config.meleeBeginSounds.Random(), 1f, false);
					break;
				case SkillType.Cannons:
					// Any volley still running on the owner is stopped before the next one starts.
					if (ownerActor.VolleyCR != null)
					{
						ownerActor.StopCoroutine(ownerActor.VolleyCR);
						ownerActor.VolleyCR = null;
					}
					ownerActor.VolleyCR = ownerActor.StartCoroutine(ShootCannons(ownerActor, target, distanceAdjust, false));
					// Waits for the whole volley before the multipleDelay pause, so repeats do not
					// overlap.
					yield return ownerActor.VolleyCR;
					break;
				}
				// multipleDelay is used as given and does not pass through CalcTimeValue.
				yield return new WaitGameplayTime(config.multipleDelay);
			}
		}
	}

	public IEnumerator ShootCannons(Actor actor, Actor target, float distanceAdjust, bool immediate)
	{
		if (config == null)
		{
			yield break;
		}
		if (actor == null)
		{
			yield break;
		}
		CannonsHelper[] helpers = actor.GetComponentsInChildren<CannonsHelper>();
		// GetComponentsInChildren returns an array that may be empty, and an empty array just
		// yields no cannons.
		if (helpers == null)
		{
			yield break;
		}
		// Side 0 is used when there is no target and is cast to Cannon.Side below.
		int facingSide = 0;
		if (target != null)
		{
			facingSide = HSUtil.GetFacingSide(actor.transform, target.transform.position);
		}
		List<string> slots = config.cannonSlots;
		List<Cannon> cannons = new List<Cannon>();
		foreach (CannonsHelper cannonsHelper in helpers)
		{
			// Each helper appends its cannons that match the slot list and the facing side into
			// the same list.
			cannonsHelper.CollectCannons(slots, (Cannon.Side)facingSide, cannons);
		}
		// All cannons fired by this call share one Volley, and ForceCrit is copied once at the
		// start.
		Volley volleyRef = new Volley();
		volleyRef.forceCrit = ForceCrit;
		if (config.cameraShakeOnShot && config.noAnimations)
		{
			HSUtil.ShakeMainCamera(1f, 1f);
		}
		int counter = 0;
		foreach (Cannon cannon in cannons)
		{
			// Auto skills stop firing as soon as their target is dead.
			if (isAuto && target != null && !target.IsAlive)
			{
				break;
			}
			Vector3 actorPos = actor.transform.position;
			// Distance is measured on the horizontal plane by zeroing y. With no target, the
			// behaviour's mid attack range is used instead.
			actorPos.y = 0f;
			float distance = actor.Behaviour.AttackRangeMid;
			Collider targetCollider = null;
			if (target != null)
			{
				Vector3 targetPos = target.transform.position;
				targetPos.y = 0f;
				distance = Vector3.Distance(actorPos, targetPos);
				targetCollider = target.GetComponent<Collider>();
			}
			cannon.Shoot(this, distance, distanceAdjust, targetCollider, immediate, volleyRef);
			if (config.nextCannonDelay > 0f)
			{
				// The per-cannon delay is scaled by CalcTimeValue.
				yield return new WaitGameplayTime(CalcTimeValue(config.nextCannonDelay));
			}
			// The counter is checked after each shot, so at most maxCannons shots are fired. A
			// maxCannons of 0 or less still fires one.
			counter++;
			if (counter >= config.maxCannons)
			{
				break;
			}
		}
	}

	/// <summary>
	/// Is the entry point for OnMeleeHit spawns. Other spawn moments are ignored here.
	/// </summary>
	public void MeleeDamageDealt(Actor target)
	{
		if (config == null)
		{
			return;
		}
		if (config.spawnWhen != SpawnMoment.OnMeleeHit)
		{
			return;
		}
		if (ownerActor == null)
		{
			return;
		}
		ownerActor.StartCoroutine(DoSpawnsCR(target));
	}

	private IEnumerator DoSpawnsCR(Actor target)
	{
		if (ownerActor == null)
		{
			yield break;
		}
		// Relies on the callers, ExecuteCR and MeleeDamageDealt, having already checked config for
		// null.
		if (config.spawnPrefab == null && config.spawnChest == null)
		{
			yield break;
		}
		int facingSide = 0;
		if (target != null)
		{
			facingSide = HSUtil.GetFacingSide(ownerActor.transform, target.transform.position);
		}
		// Starts on the owner's right for side 0 and on the left otherwise. It is used only by
		// Side placement.
		Vector3 sideVec = ((facingSide == 0) ? ownerActor.transform.right : (-ownerActor.transform.right));
		float angleStep = -30f;
		float angle = 180f;
		float randAngleSector = 0f;
		// Splits the full circle into count sectors, and each spawn takes a random angle inside
		// its own sector. For example, count 4 gives 0-90, 90-180 and so on. With a count of 0 the
		// loop never runs.
		float randAngleStep = 360f / config.count;
		for (int i = 0; i < config.count; i++)
		{
			Vector3 position = ownerActor.transform.position;
			switch (config.placementType)
			{
			case PlacementType.RandomRadius:
			{
				float randAngle = UnityEngine.Random.Range(randAngleSector, randAngleSector + randAngleStep) * Mathf.Deg2Rad;
				float radius = UnityEngine.Random.Range(config.minDistance, config.distance);
				// Sin goes on x and cos goes on z, so the angle is measured from the world z axis.
				position = ownerActor.transform.position + new Vector3(radius * Mathf.Sin(randAngle), 0f, radius * Mathf.Cos(randAngle));
				randAngleSector += randAngleStep;
				break;
			}
			case PlacementType.Side:
				position = ownerActor.transform.position + config.distance * sideVec;
				break;
			case PlacementType.Enemy:
				if (target != null)
				{
					Vector3 toTarget = target.transform.position - ownerActor.transform.position;
					// Pushes the spawn beyond the target so it sits at least minDistance from the
					// owner. For example, minDistance 10 with a target 6 away places it 4 past the
					// target. A farther target gets t = 0.
					float t = Mathf.Clamp(config.minDistance - toTarget.magnitude, 0f, float.MaxValue);
					position = target.transform.position + toTarget.normalized * t;
				}
				else
				{
					position = ownerActor.transform.position + ownerActor.transform.forward * config.distance;
				}
				break;
			case PlacementType.AttachedToSpawner:
				// The spawn is reparented with worldPositionStays false, so this zero becomes a
				// local offset and the spawn sits at the owner's origin.
				position = Vector3.zero;
				break;
			}
			if (config.spawnPrefab != null)
			{
				GameObject spawned = HSUtil.SpawnObject(config.spawnPrefab, position, this);
				if (spawned != null && config.placementType == PlacementType.AttachedToSpawner)
				{
					spawned.transform.SetParent(ownerActor.transform, false);
				}
			}
			if (config.spawnChest != null)
			{
				EventBus.Instance.SpawnChest2(position, config.spawnChest);
			}
			// Rotations add up because sideVec is reassigned. The first two spawns rotate 180
			// each, then angle becomes 150, then 210 (+60), and so on.
			sideVec = Quaternion.AngleAxis(angle, Vector3.up) * sideVec;
			// The sign is negative for even i and positive for odd i. i=0 adds 0, i=1 adds -30 and
			// i=2 adds +60.
			angle += angleStep * i * ((i % 2 <= 0) ? (-1) : 1);
			// spawnDelay is used as given and is not scaled.
			yield return new WaitGameplayTime(config.spawnDelay);
		}
	}

	public int GetDamage()
	{
		int baseDamage = 0;
		if (ownerActor == null)
		{
			return baseDamage;
		}
		// Auto skills and non-player-team actors use the base damage for their type. The player's
		// manual skills use skill power.
		baseDamage = ((isAuto || !ownerActor.IsPlayerTeam) ? CalcBaseDamage() : CalcPlayerSkillDamage());
		float damagePercent = ((config != null) ? config.damagePercent : 1f);
		// For example, a base of 120 with damagePercent 0.5 gives 60. A null config leaves the
		// base unscaled.
		return Mathf.RoundToInt(damagePercent * baseDamage);
	}

	public void ResetCooldown()
	{
		foreach (SkillCharge charge in charges)
		{
			// The earliest float makes the elapsed time since use enormous, so it exceeds any
			// cooldown duration.
			charge.usedTime = float.MinValue;
		}
	}

	private int CalcBaseDamage()
	{
		if (ownerActor == null)
		{
			return 0;
		}
		switch (ownerActor.Type)
		{
		case ActorType.Player:
			return CalcPlayerBaseDamage();
		case ActorType.Boss:
			return CalcBossBaseDamage();
		case ActorType.Critter:
			return CalcCritterBaseDamage();
		case ActorType.Support:
			// Support actors use the player's skill power as their base.
			return CalcPlayerSkillDamage();
		default:
			return 0;
		}
	}

	private float CalcDuration()
	{
		return CalcTimeValue((config != null) ? config.duration : 0f);
	}

	/// <summary>
	/// Scales by the owner's SkillSlowdown and then by perks. For example, 10 s with slowdown 1.5
	/// gives 15 s before ModifyDuration.
	/// </summary>
	private float CalcTimeValue(float baseValue)
	{
		// A null owner leaves the base value unscaled.
		float value = ((ownerActor != null) ? (baseValue * ownerActor.SkillSlowdown) : baseValue);
		if (ownerActor == null || ownerActor.PerksSystem == null)
		{
			return value;
		}
		return ownerActor.PerksSystem.ModifyDuration(value, IsAuto);
	}

	private int CalcCritterBaseDamage()
	{
		return Mathf.FloorToInt((float)Progression.CritterBaseDamage(ownerActor.CharLevel));
	}

	private int CalcBossBaseDamage()
	{
		return Mathf.FloorToInt((float)Progression.BossBaseDamage(ownerActor.CharLevel));
	}

	private int CalcPlayerBaseDamage()
	{
		return Mathf.FloorToInt(PlayerData.Instance.ship.shipBase.TotalAttack());
	}

	/// <summary>
	/// Is static and reads only the global player ship data, so it does not depend on any owner.
	/// </summary>
	public static int CalcPlayerSkillDamage()
	{
		return Mathf.FloorToInt(PlayerData.Instance.ship.shipBase.TotalSkillPower());
	}
}
/// <summary>
/// Holds the serialized state of one player skill slot. The line config is resolved from lineId on
/// demand.
/// </summary>
[Serializable]
public class PlayerSkill : ISerializationCallbackReceiver
{
	public string lineId;

	public int selectedSkill;

	public bool isEnabled;

	public bool isVisible;

	private SkillLineInfo cachedConfig;

	public SkillLineInfo LineInfo
	{
		get
		{
			// A null lookup is not stored, so a line id that is missing is looked up again on each
			// access.
			return cachedConfig ?? (cachedConfig = SkillLinesConfig.GetInstance().GetInfo(lineId));
		}
	}

	public SkillLineInfo.Entry EquippedSkillEntry
	{
		get
		{
			// Indexes entries directly, so a selectedSkill out of range throws. Info instead
			// returns null through GetConfig's range check.
			return (LineInfo != null) ? LineInfo.entries[selectedSkill] : null;
		}
	}

	public SkillConfig Info
	{
		get
		{
			return (LineInfo != null) ? LineInfo.GetConfig(selectedSkill) : null;
		}
	}

	public bool IsUnlocked
	{
		get
		{
			// Requires the line to exist, at least one entry to be within the player's level, and
			// the slot to be enabled.
			return LineInfo != null && LineInfo.IsUnlocked && isEnabled;
		}
	}

	public int UnlockLevel
	{
		get
		{
			return (LineInfo != null) ? LineInfo.UnlockLevel : 0;
		}
	}

	public void InvalidateCached()
	{
		cachedConfig = null;
	}

	public void OnBeforeSerialize()
	{
	}

	public void OnAfterDeserialize()
	{
		// A deserialized lineId may differ from the one behind the cached line, so the cache is
		// cleared.
		InvalidateCached();
	}
}
[Serializable]
public class PlayerSkills
{
	public string skillToShowOnFadeIn;

	public List<PlayerSkill> skills = new List<PlayerSkill>();

	public PlayerSkills()
	{
		CreateDefaults();
	}

	/// <summary>
	/// The Enable, Disable, Show and Hide methods act on the first slot with a matching lineId and
	/// return false when there is none.
	/// </summary>
	public bool EnableSkill(string lineId)
	{
		for (int i = 0; i < skills.Count; i++)
		{
			PlayerSkill playerSkill = skills[i];
			if (string.Equals(playerSkill.lineId, lineId))
			{
				playerSkill.isEnabled = true;
				return true;
			}
		}
		return false;
	}

	public bool DisableSkill(string lineId)
	{
		for (int i = 0; i < skills.Count; i++)
		{
			PlayerSkill playerSkill = skills[i];
			if (string.Equals(playerSkill.lineId, lineId))
			{
				playerSkill.isEnabled = false;
				return true;
			}
		}
		return false;
	}

	public bool ShowSkill(string lineId)
	{
		for (int i = 0; i < skills.Count; i++)
		{
			PlayerSkill playerSkill = skills[i];
			if (string.Equals(playerSkill.lineId, lineId))
			{
				playerSkill.isVisible = true;
				return true;
			}
		}
		return false;
	}

	public bool HideSkill(string lineId)
	{
		for (int i = 0; i < skills.Count; i++)
		{
			PlayerSkill playerSkill = skills[i];
			if (string.Equals(playerSkill.lineId, lineId))
			{
				playerSkill.isVisible = false;
				return true;
			}
		}
		return false;
	}

	public bool IsSaveAllowed()
	{
		// Saving is blocked while any slot's lineId fails to resolve to a line.
		return !HasEmptySlots();
	}

	public bool HasEmptySlots()
	{
		return skills.Any((PlayerSkill x) => x.LineInfo == null);
	}

	private void CreateDefaults()
	{
		skills.Clear();
		SkillLinesConfig linesConfig = SkillLinesConfig.GetInstance();
		if (linesConfig == null)
		{
			return;
		}
		// Builds one slot per configured line up to slotsCount. Missing lines are skipped, so the
		// list can be shorter than slotsCount.
		for (int i = 0; i < linesConfig.slotsCount; i++)
		{
			SkillLineInfo info = linesConfig.GetInfo(i);
			if (info != null)
			{
				PlayerSkill playerSkill = new PlayerSkill();
				playerSkill.lineId = info.id;
				playerSkill.selectedSkill = 0;
				playerSkill.isEnabled = info.enabledByDefault;
				skills.Add(playerSkill);
			}
		}
	}

	public void EquipSkill(int slotNum, string id, int skillIdx)
	{
		if (slotNum < 0 || slotNum >= skills.Count)
		{
			return;
		}
		PlayerSkill playerSkill = skills[slotNum];
		if (playerSkill == null)
		{
			return;
		}
		// If the line is already in another slot, that slot receives this slot's old line,
		// selection and enabled state, so the two slots swap rather than hold the same line twice.
		PlayerSkill otherSlot = FindEquipped(id);
		// When the same slot already holds the line, the swap copies onto itself, and only the
		// selection changes below.
		if (otherSlot != null)
		{
			otherSlot.InvalidateCached();
			otherSlot.lineId = playerSkill.lineId;
			otherSlot.selectedSkill = playerSkill.selectedSkill;
			bool isEnabled = otherSlot.isEnabled;
			otherSlot.isEnabled = playerSkill.isEnabled;
			playerSkill.isEnabled = isEnabled;
		}
		// The cache is cleared before lineId changes, so LineInfo resolves the new line.
		playerSkill.InvalidateCached();
		playerSkill.lineId = id;
		playerSkill.selectedSkill = skillIdx;
		EventBus.Instance.SkillRuneEquipped(slotNum, id, skillIdx);
		// The ship's skills are rebuilt after every equip so in-game skills follow the new slots.
		Level.current.TheShip.InitSkills();
	}

	private PlayerSkill FindEquipped(string id)
	{
		// Compares the resolved line id, so slots whose line does not resolve never match.
		return skills.Find((PlayerSkill x) => x.LineInfo != null && x.LineInfo.id == id);
	}
}
[Serializable]
public class ValWeightBuff : ValWeight<BuffConfig>
{
}
[Serializable]
public class ValWeightSetBuff
{
	[SerializeField]
	private ValWeightBuff[] set;

	public BuffConfig GetRandom()
	{
		return ValWeightSet.GetRandom(set);
	}
}
[Serializable]
[CreateAssetMenu(fileName = "Assets/Resources/Data/Skills/New skill", menuName = "Holy Ship Configs/Skills/Skill Config")]
public class SkillConfig : ScriptableObject
{
	[Header("For UI")]
	public string titleLoc;

	public string descriptionLoc;

	public Sprite icon;

	public Sprite lockedIcon;

	[Header("Common settings")]
	public string id;

	public SkillType skillType;

	/// <summary>
	/// Base cooldown of each charge in seconds, before slowdown and perk scaling.
	/// </summary>
	public float duration;

	public int chargesCount = 1;

	public float splashRadius;

	public float splashDamagePercent = 1f;

	public bool pushBack;

	public float pushBackRadius;

	public float pushBackForce;

	public bool cameraShake;

	public bool noAnimations;

	public InfoClip[] hitSounds;

	public ParticleSystem hitParticles;

	public List<BuffConfig> buffsList = new List<BuffConfig>();

	public FacingType facingType;

	/// <summary>
	/// Number of volley or melee repeats in one execution, spread by maxSpread and spaced by
	/// multipleDelay.
	/// </summary>
	public int multipleCount = 1;

	public float multipleDelay = 0.1f;

	[Tooltip("Portion of current total player's skill damage, 1 = 100%.")]
	public float damagePercent = 1f;

	public float maxSpread;

	public string muzzleParticles;

	public string projectile;

	public InfoClip[] shotSounds;

	public float nextCannonDelay;

	[Tooltip("No aim left-right.")]
	public bool noAim;

	[Tooltip("Force shot from muzzle to enemy directly.")]
	public bool overrideStraightShot;

	public float overrideShootSpeed;

	[Tooltip("Force zero shot elevation, works if overrideStraightShot = true.")]
	public bool noY;

	public bool tryMaxPiercing;

	public bool cameraShakeOnShot;

	[Tooltip("E.g. if perksActivatePercent = 0.5, all possible perks will have their chances reduced by 50%")]
	public float perksActivatePercent = 1f;

	[Header("Melee settings")]
	public int meleeIdx;

	public ParticleSystem meleeParticles;

	public string meleeFront;

	public InfoClip[] meleeBeginSounds;

	public bool doJumpIn;

	public float jumpInDistance;

	[Header("Spawn settings")]
	public PlacementType placementType;

	public SpawnMoment spawnWhen;

	public float spawnDelay;

	public float distance;

	public float minDistance;

	public GameObject spawnPrefab;

	public ChestSpawnPreset spawnChest;

	public float lifeTime;

	public int count;

	[Header("Shooting settings")]
	public int maxCannons = 4;

	public List<string> cannonSlots = new List<string>();

	public IngameSkill GenerateIngame(Actor owner, bool isAuto)
	{
		return new IngameSkill(owner, this, isAuto);
	}
}
[Serializable]
[CreateAssetMenu(fileName = "Assets/Resources/Data/Skills/New skill line", menuName = "Holy Ship Configs/Skills/Skill Line Config")]
public class SkillLineInfo : ScriptableObject
{
	[Serializable]
	public class Entry
	{
		public SkillConfig config;

		public int unlockLevel;

		public bool IsUnlocked
		{
			get
			{
				// An entry unlocks once the player's level reaches unlockLevel.
				return PlayerData.Instance.xp.level >= unlockLevel;
			}
		}
	}

	public string id;

	public Sprite icon;

	public string title;

	public bool enabledByDefault = true;

	public List<Entry> entries;

	public bool IsUnlocked
	{
		get
		{
			return entries.Any((Entry x) => x.IsUnlocked);
		}
	}

	public int UnlockLevel
	{
		get
		{
			// Enumerable.Min throws when entries is empty.
			return entries.Min((Entry x) => x.unlockLevel);
		}
	}

	public bool HasSkill(SkillConfig skillConfig)
	{
		for (int i = 0; i < entries.Count; i++)
		{
			// Compares asset references, not ids.
			if (entries[i].config == skillConfig)
			{
				return true;
			}
		}
		return false;
	}

	public SkillConfig GetConfig(int idx)
	{
		if (idx < 0 || idx >= entries.Count)
		{
			return null;
		}
		return entries[idx].config;
	}
}
[Serializable]
[CreateAssetMenu(fileName = "Assets/Resources/Data/Common/SkillLinesConfig", menuName = "Holy Ship Configs/Skills/Skill Lines config")]
public class SkillLinesConfig : ScriptableObject
{
	public int slotsCount = 4;

	public SkillConfig autoSkill;

	public List<SkillLineInfo> configs;

	private static SkillLinesConfig instance;

	public static SkillLinesConfig GetInstance()
	{
		// Loads lazily from Resources and caches the asset. A failed load returns null and is
		// tried again on the next call.
		return instance ?? (instance = Resources.Load<SkillLinesConfig>("Data/Common/SkillLinesConfig"));
	}

	public SkillLineInfo GetInfo(string id)
	{
		return configs.Find((SkillLineInfo x) => x.id == id);
	}

	public SkillLineInfo GetInfo(int idx)
	{
		if (idx < 0 || idx >= configs.Count)
		{
			return null;
		}
		return configs[idx];
	}

	public SkillLineInfo GetLineInfoForSkill(SkillConfig skillConfig)
	{
		SkillLineInfo result = null;
		for (int i = 0; i < configs.Count; i++)
		{
			SkillLineInfo skillLineInfo = configs[i];
			if (skillLineInfo != null && skillLineInfo.HasSkill(skillConfig))
			{
				result = skillLineInfo;
				break;
			}
		}
		return result;
	}

	public SkillConfig GetSkill(string skillId)
	{
		int count = configs.Count;
		for (int i = 0; i < count; i++)
		{
			SkillLineInfo skillLineInfo = configs[i];
			// Searches the lines in list order and returns the first entry whose config id
			// matches.
			SkillLineInfo.Entry entry = skillLineInfo.entries.Find((SkillLineInfo.Entry x) => string.Equals(x.config.id, skillId));
			if (entry != null)
			{
				return entry.config;
			}
		}
		return null;
	}
}
/// <summary>
/// Removes itself after a lifetime once it is spawned by a skill.
/// </summary>
public class SkillSpawned : MonoBehaviour
{
	public string titleLoc;

	public Func<bool> isDeathHandled;

	private float lifeTime;

	public IngameSkill Skill { get; set; }

	public float OverrideLifeTime { get; set; }

	/// <summary>
	/// Skill and OverrideLifeTime must be set before Start runs, which means right after
	/// instantiation.
	/// </summary>
	private void Start()
	{
		if (Skill != null)
		{
			lifeTime = Skill.Config.lifeTime;
		}
		// A positive override wins over the skill's configured lifeTime.
		if (OverrideLifeTime > 0f)
		{
			lifeTime = OverrideLifeTime;
		}
		StartCoroutine(DestroyCR());
	}

	private IEnumerator DestroyCR()
	{
		// A lifetime of zero or less means the object is never destroyed here.
		if (!(lifeTime <= 0f))
		{
			yield return new WaitGameplayTime(lifeTime);
			// When isDeathHandled returns true, the object is not destroyed here, and destruction
			// is left to that handler.
			if (isDeathHandled == null || !isDeathHandled())
			{
				Destroy(gameObject);
			}
		}
	}
}
