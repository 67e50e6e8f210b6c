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
			// Tweens over 0.5 s; the tween itself is subject to DOTween's timing settings, which
			// may follow the time scale it changes.
			DOTween.To((x) => { Time.timeScale = x;}, Time.timeScale, scale, 0.5f);
		}
	}
}
