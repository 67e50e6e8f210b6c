using UnityEngine;

/// <summary>
/// Sails the ship along its cell's waypoint path, round and round, at full speed or slowed down
/// while it fights.
/// </summary>
public class PathMover : BaseMover
{
	[Range(0f, 1f)]
	[SerializeField]
	private float slowDownFactor = 0.5f;

	float fullSpeed = 0f;
	bool slowedDown = false;
	bool following = false;
	PerksSystem perksSystem = null;

	void Awake()
	{
		perksSystem = GetComponent<PerksSystem>();
	}

	public void SetFullSpeed(float value)
	{
		fullSpeed = value;
	}

	public override void FollowPath()
	{
		following = true;
	}

	public override void Stop()
	{
		following = false;
	}

	public override bool IsStopped()
	{
		return !following;
	}

	public override void SlowDown(bool slow)
	{
		slowedDown = slow;
	}

	/// <summary>
	/// A reached waypoint hands over to the next one; the last one leads back to the first.
	/// </summary>
	protected override void Update()
	{
		if (!following || path == null)
		{
			return;
		}
		if (currentWp == null)
		{
			ResetCurrentWp();
			if (currentWp == null)
			{
				return;
			}
		}

		float moveSpeed = slowedDown ? fullSpeed * slowDownFactor : fullSpeed;
		if (perksSystem != null)
		{
			moveSpeed = perksSystem.ModifySpeed(moveSpeed);
		}

		Vector3 wpPos = currentWp.Position;
		MoveTowards(wpPos, moveSpeed);

		if (FlatDistance(wpPos) <= arriveDistance)
		{
			currentWp = path.GetNext(currentWp, true);
		}
	}
}
