using System;

/// <summary>
/// Splash and push-back settings that replace a skill's own when an explosion has its own
/// settings, e.g. an exploding chest.
/// </summary>
[Serializable]
public class SplashOverrides
{
	public float splashRadius;
	public float splashDamagePercent = 1f;
	public bool pushBack;
	public float pushBackRadius;
	public float pushBackForce;
}
