/// <summary>
/// Lets a feature be asked directly whether the player has it, e.g. PlayerFeature.Quest.IsUnlocked().
/// </summary>
public static class PlayerFeatureExtension
{
	public static bool IsUnlocked(this PlayerFeature feature)
	{
		return PlayerData.Instance.IsFeatureUnlocked(feature);
	}

	public static bool IsVisible(this PlayerFeature feature)
	{
		return PlayerData.Instance.IsFeatureVisible(feature);
	}
}
