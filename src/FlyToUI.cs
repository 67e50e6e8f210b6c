using System;
using System.Collections;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Lifts a rescued object out of the level: it flies to the middle of the screen in slow motion,
/// waits there while its UI is open, then flies into its target and vanishes.
/// </summary>
public class FlyToUI : MonoBehaviour
{
	[Tooltip("Distance in front of the camera at which the object shows in the middle of the screen.")]
	[SerializeField]
	private float screenCenterDistance = 10f;
	[SerializeField]
	private float flyDuration = 0.5f;

	Coroutine flyCR = null;

	/// <summary>
	/// Slows the game down for the flight; whoever ends it restores the speed. waitUI runs while
	/// the object waits at the screen centre.
	/// </summary>
	public void FlyTo(GameObject target, Action onComplete, Func<IEnumerator> waitUI)
	{
		Cancel();
		flyCR = StartCoroutine(FlyCR(target, onComplete, waitUI));
	}

	IEnumerator FlyCR(GameObject target, Action onComplete, Func<IEnumerator> waitUI)
	{
		GameplayTime.SetTimeScale(GlobalConfig.GetInstance().slowTimeScale, true);

		transform.DOMove(ScreenCenter(), flyDuration);
		yield return new WaitForSeconds(flyDuration);

		if (waitUI != null)
		{
			yield return waitUI();
		}

		yield return ToButtonCR(target, onComplete);
		flyCR = null;
	}

	/// <summary>
	/// Flies from where the object is into the target, shrinking to nothing on the way. Its scale
	/// comes back after onComplete, so a pooled object is whole when it is used again.
	/// </summary>
	public IEnumerator ToButtonCR(GameObject target, Action onComplete)
	{
		Vector3 scale = transform.localScale;
		if (target != null)
		{
			transform.DOMove(target.transform.position, flyDuration);
		}
		transform.DOScale(Vector3.zero, flyDuration);
		yield return new WaitForSeconds(flyDuration);

		if (onComplete != null)
		{
			onComplete();
		}
		transform.localScale = scale;
	}

	public void ForcePlaceAtScreenCenter()
	{
		transform.position = ScreenCenter();
	}

	/// <summary>
	/// Stops the flight where it is; the owner decides where the object goes next.
	/// </summary>
	public void Cancel()
	{
		if (flyCR != null)
		{
			StopCoroutine(flyCR);
			flyCR = null;
		}
		DOTween.Kill(transform);
	}

	Vector3 ScreenCenter()
	{
		Transform cam = Camera.main.transform;
		return cam.position + cam.forward * screenCenterDistance;
	}
}
