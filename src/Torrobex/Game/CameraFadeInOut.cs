using System;
using UnityEngine;
using DG.Tweening;

namespace Torrobex.Game
{
	/// <summary>
	/// Fades the view through the main camera's Vignette: fading out closes it to full intensity,
	/// fading in opens it to the given intensity. The callback runs when the fade ends, also when
	/// the camera has no Vignette.
	/// </summary>
	public static class CameraFadeInOut
	{
		const float fadeTime = 0.5f;
		const float closedIntensity = 1f;

		/// <summary>
		/// With fromClosed the fade starts from a fully closed vignette.
		/// </summary>
		public static void DoFadeIn(float toIntensity, bool fromClosed, Action onDone)
		{
			Fade(toIntensity, fromClosed, onDone);
		}

		public static void DoFadeOut(Action onDone)
		{
			Fade(closedIntensity, false, onDone);
		}

		//_____________________________________________________________________________________________
		static void Fade(float toIntensity, bool fromClosed, Action onDone)
		{
			Vignette vignette = Camera.main != null ? Camera.main.GetComponent<Vignette>() : null;
			if (vignette != null && fromClosed)
				vignette.intensity = closedIntensity;
			float fromIntensity = vignette != null ? vignette.intensity : toIntensity;

			DOTween.To(x =>
			{
				if (vignette != null)
					vignette.intensity = Mathf.Lerp(fromIntensity, toIntensity, x);
			}, 0f, 1f, fadeTime).OnComplete(() =>
			{
				if (onDone != null)
					onDone();
			});
		}
	}
}
