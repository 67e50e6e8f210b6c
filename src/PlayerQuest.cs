using System;

/// <summary>
/// A saved quest instance. Progress is measured as the change in a global stat since OnStart.
/// </summary>
[Serializable]
public class PlayerQuest
{
	public string infoId; // -> QuestInfo in quests config
	public int startValue; // value of Stat linked to this quest when quest was started
	public bool rewardClaimed; // true if player claimed reward for this quest
	public Reward reward; // concrete reward for this quest, will be generated on quest start
	public bool prevCompleteState; // just for internal logic
	public bool seenByPlayer = true; // has the player seen this quest's current state?

	QuestInfo cachedInfo;

	public QuestInfo Info
		{ get { return cachedInfo ?? (cachedInfo = QuestsConfig.GetInstance().GetInfo(infoId)); } }

	public bool IsCompleted
	{
		get
		{
			// When the quest info cannot be found, the quest counts as completed. Progress,
			// however, would throw in that case.
			if (Info == null) return true;
			return Progress >= 1f;
		}
	}

	public float Progress
	{
		get
		{
			var curValue = PlayerData.Instance.stats.GetStat(Info.stat, StatScope.Global) - startValue;
			// Progress can go above 1, for example 15 gained toward a target of 10 gives 1.5.
			// Callers clamp it if needed.
			return (float)curValue / (float)Info.targetValue;
		}
	}

	public string ProgressText
	{
		get
		{
			if (Info == null) return string.Empty;
			var curValue = PlayerData.Instance.stats.GetStat(Info.stat, StatScope.Global) - startValue;
			return string.Format("{0}/{1}", curValue, Info.targetValue);
		}
	}

	public void OnStart()
	{
		if (Info == null) return;

		startValue = PlayerData.Instance.stats.GetStat(Info.stat, StatScope.Global);

		if (Info.rewardPreset != null)
		{
			reward = Info.rewardPreset.GenerateReward(ActorType.Player);
		}
	}

	/// <summary>
	/// Raises the completion event only when the state changes from incomplete to complete. Any
	/// change of state marks the quest unseen.
	/// </summary>
	public void Update()
	{
		if (prevCompleteState != IsCompleted)
		{
			seenByPlayer = false;
			if (IsCompleted)
			{
				EventBus.Instance.PlayerQuestCompleted(infoId);
			}
		}

		prevCompleteState = IsCompleted;
	}

	/// <summary>
	/// Nothing here prevents a second claim. Callers check rewardClaimed first.
	/// </summary>
	public void ClaimReward()
	{
		PlayerData.Instance.GiveReward(reward, default(UnityEngine.Vector3), true);
		rewardClaimed = true;
	}
}
