using System;
using UnityEngine;

[Serializable]
[CreateAssetMenu(fileName = "Assets/Resources/Data/Crew/New crew", menuName = "Holy Ship Configs/Crew/Crew Info")]
public class CrewInfo : ScriptableObject
{
	public string id;
	public string locTitle;
	public Rarity rarity;

	public Sprite icon;
	public Texture currencyTexture;

	/// <summary>
	/// The drone that fights beside the ship while this crew member is in the deck.
	/// </summary>
	public BaseSupport spawnSupport;

	/// <summary>
	/// The castaway in the water, rescued as crew or as a passenger.
	/// </summary>
	public CrewRescueObject ingameObject;

	/// <summary>
	/// One entry per crew level, level 1 first.
	/// </summary>
	public CrewSkillInfo[] skills;

	public RewardPreset passengerReward;

	/// <summary>
	/// A new roll on every call.
	/// </summary>
	public Reward GeneratePassengerReward()
	{
		return passengerReward.GenerateReward();
	}
}
