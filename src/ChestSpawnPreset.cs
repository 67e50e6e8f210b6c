using Torrobex.Game;
using System;
using UnityEngine;

/// <summary>
/// What a spawned chest will be: its tier and its lock.
/// </summary>
[Serializable]
[CreateAssetMenu(fileName = "Assets/Resources/Data/Chests/New chest preset", menuName = "Holy Ship Configs/Chests/Chest Spawn Preset")]
public class ChestSpawnPreset : ScriptableObject
{
	[SerializeField]
	private ChestTierInfo tier;
	[SerializeField]
	private PlayerChest.LockType lockType;

	public ChestTierInfo Tier
	{
		get { return tier; }
	}
	public PlayerChest.LockType LockType
	{
		get { return lockType; }
	}

	/// <summary>
	/// A new chest on every call, not tied to any actor.
	/// </summary>
	public IngameChest GenerateChest()
	{
		return new IngameChest
		{
			lockType = lockType,
			tierId = tier.id,
			openTime = tier.OpenTime,
			spawnerActorType = ActorType.All,
		};
	}
}
