/*
 * Per-player state of one crew member: level, unused contracts and a seen flag, kept by Unity
 * serialization. It holds runtime skills in ingameSkills, slot 0 for the spawned support and slot
 * 1 for the ship. These are rebuilt from the current level's skill entry when the support is set
 * or the level rises. AddContracts raises the level, and a first unlock puts the crew into the
 * deck through PlayerData. Cooldowns can be saved and restored relative to
 * Level.current.UnpausedTime, or taken over from a replaced crew.
 */
using Torrobex.Game;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class PlayerCrew : ISerializationCallbackReceiver
{
    public string infoId;
    public bool seenByPlayer = true;
    public int level;
    public int contracts;
	
	private BaseSupport spawnedSupport;
	/// <summary>
	/// Looked up once by infoId; a null lookup is retried on each access.
	/// </summary>
	private CrewInfo cachedInfo;
	
	/// <summary>
	/// After a successful rebuild it always has two slots, and a slot is null when its skill could
	/// not be built.
	/// </summary>
	private readonly List<IngameSkill> ingameSkills = new List<IngameSkill>();
	private readonly List<float> savedDroneSkillTimes = new List<float>();
	private readonly List<float> savedShipSkillTimes = new List<float>();
	
	public BaseSupport SpawnedSupport
	{
		get
		{
			return spawnedSupport;
		}
		set
		{
			spawnedSupport = value;
			// Setting null leaves the existing skills as they are.
			if (spawnedSupport != null)
			{
				RecreateIngameSkills();
			}
		}
	}
	
	public CrewInfo Info
	{
		get
		{
			return cachedInfo ?? (cachedInfo = CrewConfig.GetInstance().GetInfo(infoId));
		}
	}
	
	public bool Unlocked
	{
		get
		{
			// Level 0 is locked; level n uses Info.skills[n - 1].
			return level > 0;
		}
	}
	
	public bool IsInDeck
	{
		get
		{
			return PlayerData.Instance.crewDeck.IsInDeck(this);
		}
	}
	
	public bool IsAtMaxLevel
	{
		get
		{
			return level >= CrewConfig.GetInstance().crewMaxLevel;
		}
	}
	
	#region ISerializationCallbackReceiver implementation
	public void OnBeforeSerialize()
	{
		
	}
	public void OnAfterDeserialize()
	{
		
	}
	#endregion

	public void AddContracts(int count)
	{
		if (IsAtMaxLevel)
		{
			return;
		}
		var config = CrewConfig.GetInstance();
		if (config == null)
		{
			return;
		}
		// Example: level 1, contracts 0, add 5, with 3 needed for level 2 and 4 for level 3.
		// Contracts 5 go to 2 and level to 2; 2 < 4, so it stops with 2 left over. At max level,
		// leftovers stay.
		contracts += count;
		var previousLevel = level;
		var nextLevel = Mathf.Clamp(level + 1, 0, config.crewMaxLevel);
		var needed = config.ContractsForLevel(nextLevel);
		while (contracts >= needed)
		{
			contracts -= needed;
			level = nextLevel;
			if (IsAtMaxLevel)
			{
				break;
			}
			nextLevel = Mathf.Clamp(level + 1, 0, config.crewMaxLevel);
			needed = config.ContractsForLevel(nextLevel);
		}
		seenByPlayer = false;
		
		// Raised once even after several levels; firstTime only when starting from level 0.
		if (previousLevel != level)
		{
			OnLevelUp(previousLevel == 0);
		}
	}
	
	public bool IsSkillReady
	{
		get
		{
			// Null slots are ignored, and an empty list counts as ready.
			return ingameSkills.All(x => x == null || x.IsChargeAvailable);
		}
	}
	
	public float SkillProgress
	{
		get
		{
			if (IsSkillReady)
			{
				return 1;
			}
			// Reached only when some non-null skill is charging, so Max has input; the result is 1
			// minus the highest Progress.
			return 1 - ingameSkills.Where(x => x != null).Max(x => x.Progress);	
		}
	}
	
	public float SkillTimeLeft
	{
		get
		{
			if (IsSkillReady)
			{
				return 0;
			}
			// The longest remaining cooldown among built skills.
			return ingameSkills.Where(x => x != null).Max(x => x.MinCooldownTimeLeft);
		}
	}
	
	public void SpeedupCooldown(float seconds)
	{
		foreach(var skill in ingameSkills)
		{
			if(skill == null)
				continue;
			skill.SpeedupCooldown(seconds);
		}
	}
	
	public IngameSkill ShipSkill
	{
		get
		{
			return ingameSkills.Count > 1 ? ingameSkills[1] : null;
		}
	}
	
	public IngameSkill DroneSkill
	{
		get
		{
			return ingameSkills.Count > 0 ? ingameSkills[0] : null;
		}
	}
	
	public void UseSkill()
	{
		var skillInfo = GetCurrentSkillInfo();
		if (skillInfo == null)
		{
			return;
		}
		
		var shipSkill = ShipSkill;
		var droneSkill = DroneSkill;
		
		if (Level.current.TheShip != null && shipSkill != null)
		{
			Level.current.TheShip.Actor.PerformSkillImmediate(shipSkill);
		}
		
		if (SpawnedSupport != null && droneSkill != null)
		{
			SpawnedSupport.Actor.PerformSkillImmediate(droneSkill);
		}
	}
	
	public void OnLevelUp(bool firstTime)
	{
		// Rebuilt first so the new level's skill config is used.
		RecreateIngameSkills();
		var data = PlayerData.Instance;
		if (data == null)
		{
			return;
		}
		if (firstTime)
		{
			EventBus.Instance.CrewUnlocked(this);
			if (data.crewDeck.HasEmptySpace())
			{
				data.crewDeck.TakeCrewToDeck(this);
			}
		}
	}
	
	public CrewSkillInfo GetCurrentSkillInfo()
	{
		if (Info == null)
		{
			return null;
		}
		// Level 0, or a level past the configured skills, gives null.
		if (level - 1 < 0 || level - 1 >= Info.skills.Length)
		{
			return null;
		}
		return Info.skills[level - 1];
	}
	
	public void SaveSkillsCharges()
	{
		var droneSkill = DroneSkill;
		if (droneSkill != null)
		{
			savedDroneSkillTimes.Clear();
			foreach (var charge in droneSkill.Charges)
			{
				// Time left = duration minus elapsed: duration 10, used at 40, now 43 gives 7.
				var timeLeft = droneSkill.CurrentDuration - (Level.current.UnpausedTime - charge.usedTime);
				savedDroneSkillTimes.Add(timeLeft);
			}
		}
		var shipSkill = ShipSkill;
		if (shipSkill != null)
		{
			savedShipSkillTimes.Clear();

			foreach (var charge in shipSkill.Charges)
			{
				var timeLeft = shipSkill.CurrentDuration - (Level.current.UnpausedTime - charge.usedTime);
				savedShipSkillTimes.Add(timeLeft);
			}
		}
	}
	
	public void RestoreSkillsCharges()
	{
		var droneSkill = DroneSkill;
		if (droneSkill != null && droneSkill.Charges.Count == savedDroneSkillTimes.Count)
		{
			for (int i = 0; i < droneSkill.Charges.Count; i++)
			{
				// Inverse of the save: 7 - 10 + 100 gives usedTime 97, so 3 s have again elapsed
				// whatever the clock did. Only applied when the charge counts match.
				droneSkill.Charges[i].usedTime = savedDroneSkillTimes[i] - droneSkill.CurrentDuration + Level.current.UnpausedTime;
			}
		}
		
		var shipSkill = ShipSkill;
		if (shipSkill != null && shipSkill.Charges.Count == savedShipSkillTimes.Count)
		{
			for (int i = 0; i < shipSkill.Charges.Count; i++)
			{
				shipSkill.Charges[i].usedTime = savedShipSkillTimes[i] - shipSkill.CurrentDuration + Level.current.UnpausedTime;
			}
		}
	}
	
	public void RecreateIngameSkills(bool resetCooldowns = false)
	{
		var skillInfo = GetCurrentSkillInfo();
		if (skillInfo == null)
		{
			return;
		}
		// Captured before Clear so the old charges carry over to the new skills unless
		// resetCooldowns.
		var droneSkill = DroneSkill;
		var shipSkill = ShipSkill;
		ingameSkills.Clear();
		var droneConfig = skillInfo.droneSkillConfig;
		if (droneConfig != null && SpawnedSupport != null)
		{
			var drone = droneConfig.GenerateIngame(SpawnedSupport.Actor, false);
			if (droneSkill != null && !resetCooldowns)
			{
				drone.ApplyUsedTimes(droneSkill.Charges);
			}
			ingameSkills.Add(drone);
		}
		else
		{
			ingameSkills.Add(null);
		}
		
		var shipConfig = skillInfo.shipSkillConfig;
		// Like the drone skill, the ship skill needs a ship to act on; without one its slot holds null.
		if (shipConfig != null && Level.current != null && Level.current.TheShip != null)
		{
			var ship = shipConfig.GenerateIngame(Level.current.TheShip.Actor, false);
			if (shipSkill != null && !resetCooldowns)
			{
				ship.ApplyUsedTimes(shipSkill.Charges);
			}
			ingameSkills.Add(ship);
		}
		else
		{
			ingameSkills.Add(null);
		}
	}

	/// <summary>
	/// Lets a crew that joins the deck in place of another one take over that crew's cooldown.
	/// If the replaced crew has its skill ready, nothing changes.
	/// Otherwise every skill of this crew that was last used earlier than the replaced crew's skills
	/// is moved forward to that use time, so crews cannot be swapped in to skip cooldowns.
	/// </summary>
	/// <param name="other">Crew that has just been replaced by this one</param>
	public void InheritCooldowns(PlayerCrew other)
	{
		if (other == null || other.IsSkillReady)
		{
			return;
		}
		// The crew is not ready, so at least one non-null skill exists and Min has input; with
		// both skills present, the earlier of their last uses is taken.
		float replacedLatestUse = other.ingameSkills.Where(x => x != null).Min(x => x.GetLatestUseTime());
		foreach (var skill in ingameSkills)
		{
			if (skill == null)
			{
				continue;
			}
			if (skill.GetLatestUseTime() < replacedLatestUse)
			{
				skill.ForceUsedTime(replacedLatestUse);
			}
		}
	}
}
