/// <summary>
/// One charge of a skill: it is spent when the skill runs and comes back once the skill's
/// duration has passed in unpaused level time.
/// </summary>
public class SkillCharge
{
	/// <summary>
	/// Unpaused level time of the last use. A charge never used counts as used at the start of
	/// time, so it is available at once.
	/// </summary>
	public float usedTime = float.MinValue;

	/// <summary>
	/// For example, duration 10 and a use at 40 make the charge available again from 50.
	/// </summary>
	public bool IsAvailable(float duration)
	{
		return Level.current.UnpausedTime - usedTime >= duration;
	}
}
