using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;

public static class GameplayTime
{
	public static float TimeScale
	{
		get
		{
			return Time.timeScale;
		}
	}

	public static float DeltaTime
	{
		get
		{
			return Time.deltaTime;
		}
	}

	public static void SetTimeScale(float scale, bool tween = false)
	{
		if (!tween)
		{
			Time.timeScale = scale;
		}
		else
		{
			// Tweens over 0.5 s of real time, so the time scale it changes does not slow it.
			DOTween.To((x) => { Time.timeScale = x;}, Time.timeScale, scale, 0.5f).SetUpdate(true);
		}
	}
}
