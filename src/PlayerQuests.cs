/*
 * Holds the player's daily quest set and its refresh clock. Update replaces all quests once the
 * configured interval has passed since the last refresh, or when the list is empty, and then
 * updates each quest. The refresh time is a DateTime field mirrored into lastUpdateTimeStr in
 * invariant-culture form around serialization.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Torrobex.Game;


[Serializable]
public class PlayerQuests : ISerializationCallbackReceiver
{
	public List<PlayerQuest> activeQuests = new List<PlayerQuest>();

	public string lastUpdateTimeStr;
	DateTime     lastUpdateTime;

	/// <summary>
	/// These flags default to true, so a set that has never been refreshed shows nothing new or
	/// claimable; GenerateNewQuests clears them.
	/// </summary>
	public bool  firstTime		= true;
	public bool	 seenByPlayer   = true;

	public bool	mainRewardClaimed= true;

	DateTime	NextUpdateTime { get { return lastUpdateTime + TimeSpan.FromMinutes(QuestsConfig.GetInstance().updateInterval); } }


	public TimeSpan TimeLeft 
	{ 
		get { return NextUpdateTime - TimeMgr.Now; } 
	}

	/// <summary>
	/// MinValue means the interval has already passed, so the next Update that is allowed to
	/// refresh regenerates the quests.
	/// </summary>
	public void CheatForceUpdate()
	{
		lastUpdateTime = DateTime.MinValue;
	}


	public bool HasNew { get { return !seenByPlayer || activeQuests.Any((x) => !x.seenByPlayer); } }

	/// <summary>
	/// An empty list counts as all completed, because TrueForAll is true when there are no
	/// elements.
	/// </summary>
	public bool AllCompleted { get { return activeQuests.TrueForAll((x) => x.IsCompleted); } }
	public bool AllRewardsClaimed { get { return mainRewardClaimed &&  activeQuests.TrueForAll((x) => x.rewardClaimed); } }
	public bool Available { get { return activeQuests.Count > 0 && !AllRewardsClaimed; } }

	public int UncompletedCount { get { return activeQuests.Count((x)=>!x.IsCompleted); } }

	public void Update()
	{
		if (!PlayerData.Instance.IsFeatureUnlocked(PlayerFeature.Quest))
			return;

		// Before the clock is synced with the server, a refresh is allowed only for the very first
		// generation.
		if (TimeMgr.IsSyncedWithServer || firstTime)
		{
			if (TimeMgr.Now > NextUpdateTime || activeQuests.Count == 0)
			{
				GenerateNewQuests();
			}
		}
		foreach (var activeQuest in activeQuests)
		{
			activeQuest.Update();
		}
	}

	void GenerateNewQuests()
	{
		firstTime = false;
		lastUpdateTime = TimeMgr.Now;

		activeQuests.Clear();

		var randomQuests = QuestsConfig.GetInstance().GetDailyRandom();
		foreach (var info in randomQuests)
		{
			var quest = new PlayerQuest() { infoId = info.id };

			// Quests are started from the very beginning
			quest.OnStart();
			
			activeQuests.Add(quest);
		}

		seenByPlayer = false;
		mainRewardClaimed = false;

		EventBus ev = EventBus.Instance;
		if(ev != null){
			ev.DailyQuestsRefreshed();
		}
	}


	public void ClaimMainReward()
	{
		// Marked as claimed before the config is checked, so a missing chest still counts as
		// claimed.
		mainRewardClaimed = true;

		var chestTier = QuestsConfig.GetInstance().mainRewardChest;
		if (chestTier == null)
			return;
		
		var chest = new PlayerChest() { tierId = chestTier.id, spawnerActorType = ActorType.All };

		EventBus.Instance.StashChestOpen(chest, ChestFlow.CrewShard);
	}
	

	public void OnBeforeSerialize()
	{
		lastUpdateTimeStr = lastUpdateTime.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}
	public void OnAfterDeserialize()
	{
		lastUpdateTime = Convert.ToDateTime(lastUpdateTimeStr, System.Globalization.CultureInfo.InvariantCulture);
	}
}
