/*
 * Plays the prestige cutscene. StartAnimation sets the in-progress flag and starts a coroutine
 * that waits one frame, fades in, and moves the main ShipCamera to first person on cameraHolder.
 * It then hides the ship's canvases and the UI camera, fires the "Move" trigger, and starts the
 * sound and music. While shipRoot is set, Update pins the ship to shipHolder each frame;
 * AnimationDone releases it and restores the UI camera.
 */
using UnityEngine;
using System.Collections;

using Torrobex.Game;

public class PrestigeDirector : MonoBehaviour
{
	public GameObject   cameraHolder;
	public GameObject   shipHolder;
	public Animator     cameraAnimator;

	public InfoClip     prestigeSound;
	public BGMParts		prestigeBgm;

	private GameObject shipRoot;
	private ShipCamera shipCamera;
	private bool cinematicInProgress;

	private const float despawnDistance = 150f;

	public bool IsCinematicInProgress
	{
		get
		{
			return cinematicInProgress;
		}
	}

	public void StartAnimation()
	{
		cinematicInProgress = true;
		StartCoroutine(BeginAnimateCR());
	}

	public IEnumerator BeginAnimateCR()
	{
		yield return null;

		CameraFadeInOut.DoFadeIn(0.0f, true, () => { });

		shipCamera = Camera.main.GetComponent<ShipCamera>();
		if (shipCamera == null)
		{
			// Falls back to a parent when the ShipCamera is not on the main camera itself.
			shipCamera = Camera.main.GetComponentInParent<ShipCamera>();
		}

		shipRoot = Level.current.TheShip.gameObject;

		foreach (var shipCanvas in shipRoot.GetComponentsInChildren<Canvas>())
		{
			shipCanvas.enabled = false;
		}

		shipCamera.SetCameraMode(
			ShipCamera.CameraModes.FirstPerson,
			cameraHolder.transform,
			null
			);

		shipCamera.ForceEndFly();

		shipCamera.uiCamera.gameObject.SetActive(false);

		cameraAnimator.SetTrigger("Move");

		AudioMgr.Instance.PlaySFX(prestigeSound, 1f, false);
		AudioMgr.Instance.SetBGMusic(prestigeBgm, true);
	}

	public void Update()
	{
		if (shipRoot != null)
		{
			shipRoot.transform.position = shipHolder.transform.position;
			shipRoot.transform.rotation = shipHolder.transform.rotation;
		}

		var dist = Vector3.Distance(Level.current.TheShip.transform.position, transform.position);
		// Once no cinematic runs and the ship is over 150 units away, the object deactivates
		// itself.
		if (!cinematicInProgress && dist > despawnDistance)
		{
			gameObject.SetActive(false);
		}
	}

	public void AnimationDone()
	{
		cinematicInProgress = false;
		shipRoot = null;

		if (shipCamera != null)
		{
			shipCamera.uiCamera.gameObject.SetActive(true);
		}
	}
}
