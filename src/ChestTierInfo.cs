using System;
using UnityEngine;

/// <summary>
/// One kind of chest: how it looks in the world and in the UI, how long it takes to open and what
/// it holds.
/// </summary>
[Serializable]
[CreateAssetMenu(fileName = "Assets/Resources/Data/Chests/New chest tier", menuName = "Holy Ship Configs/Chests/Chest Tier Info")]
public class ChestTierInfo : ScriptableObject
{
	public string id;
	public string analyticsId;

	[SerializeField]
	private string titleLoc;
	[SerializeField]
	private Sprite icon;
	[SerializeField]
	private IngameChestObject prefab;

	[Tooltip("Seconds a locked chest needs in the stash before it opens.")]
	[SerializeField]
	private int openTime;

	[Tooltip("Coins as a multiple of one critter's coin loot; 0 = no extra coins.")]
	[SerializeField]
	private float goldMultiplier;

	[SerializeField]
	private RewardPreset rewardPreset;

	public string Title
	{
		get { return titleLoc; }
	}
	public Sprite Icon
	{
		get { return icon; }
	}
	public IngameChestObject Prefab
	{
		get { return prefab; }
	}
	public int OpenTime
	{
		get { return openTime; }
	}
	public float GoldMultiplier
	{
		get { return goldMultiplier; }
	}
	public RewardPreset RewardPreset
	{
		get { return rewardPreset; }
	}
}
