using UnityEngine;

/// <summary>
/// A chest lying in the level. A tap picks it up; ChestOpenSystem then opens it into its reward,
/// or takes a locked one to the stash.
/// </summary>
public class IngameChestObject : Tappable
{
	[SerializeField]
	private SplashOverrides explosion = null;

	/// <summary>
	/// Set when the chest is collected without a tap, e.g. by a perk.
	/// </summary>
	public bool autoCollect = false;

	Animator animator = null;
	Rigidbody body = null;
	ChestSpawnPreset preset = null;
	PlayerChest playerChest = null;
	Reward riggedReward = null;

	public ChestSpawnPreset Preset
	{
		get { return preset; }
	}
	public PlayerChest PlayerChest
	{
		get { return playerChest; }
	}
	public Rigidbody Body
	{
		get { return body; }
	}

	void Awake()
	{
		animator = GetComponent<Animator>();
		body = GetComponent<Rigidbody>();
	}

	/// <summary>
	/// Called on each spawn from the pool: rolls a new chest from the preset. A non-empty rigged
	/// reward replaces the chest's own roll when it opens.
	/// </summary>
	public void OnSpawn(ChestSpawnPreset spawnPreset, Reward rigged)
	{
		preset = spawnPreset;
		playerChest = spawnPreset.GenerateChest();
		riggedReward = rigged;
		autoCollect = false;
		done = false;

		if (animator != null)
		{
			animator.SetTrigger("Appear");
		}
	}

	/// <summary>
	/// The first tap picks the chest up; later taps do nothing.
	/// </summary>
	public override void HandleTouchDown(Vector2 screenPos)
	{
		if (done)
		{
			return;
		}

		EventBus.Instance.ChestTap(this);
		EventBus.Instance.ChestPickup(this);
	}

	public void PlayOpen()
	{
		if (animator != null)
		{
			animator.SetTrigger("Open");
		}
	}

	public Reward GenerateReward()
	{
		if (riggedReward != null && !riggedReward.IsEmpty())
		{
			return riggedReward;
		}
		return playerChest.GenerateReward();
	}

	/// <summary>
	/// Blows up around the chest with the ship as the source, using the chest's own splash and
	/// push-back settings.
	/// </summary>
	public void DoExplosion()
	{
		Level level = Level.current;
		if (level == null || level.TheShip == null)
		{
			return;
		}

		EventBus.Instance.SplashExplosion(level.TheShip.Actor, transform.position, null, null, explosion);
	}
}
