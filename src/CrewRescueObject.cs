/*
 * A tappable crew member or castaway in the level that the player can pick up. OnUpdate watches
 * the ship's distance, switches between Idle and Attention, and turns to face the ship. A tap in
 * either of those states starts Rescue, and the object flies to the crew button (crew) or to the
 * ship (passenger) while the rescue UI opens. The UI's outcome calls Hired or Rejected. Rejection
 * cancels the flight and tweens the object back to the pose recorded in OnSpawn. The done flag
 * blocks taps and updates while a rescue is under way.
 */
using Torrobex.Game;
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using System;
using DG.Tweening;

[RequireComponent(typeof(FlyToUI))]
[RequireComponent(typeof(SurfaceStand))]
public class CrewRescueObject : Tappable
{
	public enum Type
	{
		Crew,
		Passenger
	}
	/// <summary>
	/// Declaration order matters: IsInteracting treats Rescue and every state declared after it as
	/// interacting.
	/// </summary>
	public enum State
	{
		None,
		Idle,
		Attention,
		Rescue,
		Rejected,
		Hired,
		UIIdle
	}
	[SerializeField]
	List<InfoClip> hiredSound;
	[SerializeField]
	List<InfoClip> rejectedSound;
	[SerializeField]
	List<InfoClip> helpSound;

	Animator animator;
	AudioSource attentionSound;
	FlyToUI flyToUI;
	SurfaceStand surfaceStand;

	public CrewInfo info;
	public Type type = Type.Crew;

	// don't generate random reward, use this instead
	public Reward riggedReward;

	State currState = State.Idle;
	bool onWater;
	bool inUI;
	bool shipIsNear;

	Vector3 originalPos;
	Vector3 originalScale;
	Vector3 originalRotation;
	int	originalLayer;
	Reward cachedReward;

	/// <summary>
	/// A non-empty rigged reward always wins. Otherwise one generated reward is kept until the next
	/// OnSpawn clears it, so repeated reads return the same reward.
	/// </summary>
	public Reward CachedReward { 
		get {
			Reward result;
			if (riggedReward != null && (!riggedReward.IsEmpty()))
				result = riggedReward;
			else
				result = cachedReward ?? (cachedReward = info.GeneratePassengerReward());
			return result;
		}
	}

	void Awake()
	{
		animator = GetComponent<Animator>();
		flyToUI = GetComponent<FlyToUI>();
		attentionSound = GetComponent<AudioSource>();
		surfaceStand = GetComponent<SurfaceStand>();

	}

	public override void OnStart()
	{
		// force all crews to use "object motion vectors"
		SkinnedMeshRenderer[] skinnedRenderers = GetComponentsInChildren<SkinnedMeshRenderer>();
		foreach (SkinnedMeshRenderer smr in skinnedRenderers)
		{
			smr.skinnedMotionVectors = false;
			smr.motionVectorGenerationMode = MotionVectorGenerationMode.Object;
		}

		MeshRenderer[] normalRenderers = GetComponentsInChildren<MeshRenderer>();
		foreach (MeshRenderer mr in normalRenderers)
			mr.motionVectorGenerationMode = MotionVectorGenerationMode.Object;
	}

	/// <summary>
	/// Resets the object for reuse and records the pose and layer that ReturnToSpot restores after
	/// a rejection; the recorded layer is always Default.
	/// </summary>
	public void OnSpawn()
	{
		onWater = HSUtil.IsOnWater(transform.position);
		if (!inUI)
			PlayIdleAnim();
		int defaultLayer = LayerMask.NameToLayer("Default");
		Util.SetLayerRecursively(gameObject, defaultLayer);
		done = false;
		cachedReward = null;
		// remember things for later use
		originalPos = transform.position;
		originalScale = transform.localScale;
		originalRotation = transform.rotation.eulerAngles;
		originalLayer = defaultLayer;
	}

	public override bool IsInteracting()
	{
		return currState >= State.Rescue;
	}
	public override void HandleTouchDown(Vector2 screenPos)
	{
		if (done)
			return;

		// Only Idle and Attention accept taps, so a tap during a flight or while the UI is shown
		// does nothing.
		if (currState != State.Idle && currState != State.Attention)
			return;

		SetState(State.Rescue);
		Collect();
	}

	protected override void OnUpdate()
	{
		if (done)
			return;
		var ship = Level.current.TheShip;
		// A missing ship counts as far away, and the && keeps the pickup-range read from running
		// in that case.
		shipIsNear = (ship != null) && Vector3.Distance(ship.transform.position, transform.position) < Level.current.TheShip.Behaviour.PickupRange;
		switch (currState)
		{
			case State.None:
				break;
			case State.Idle:
				if (shipIsNear)
				{
					SetState(State.Attention);
				}
				break;
			case State.Attention:
				if (!shipIsNear)
				{
					SetState(State.Idle);
				}
				else
				{
					transform.LookAt(ship.transform);
				}
				break;
			case State.Rescue:
				break;
			case State.Rejected:
				break;
			case State.Hired:
				break;
			case State.UIIdle:
				break;
		}
	}
	/// <summary>
	/// Tweens back over 0.25 s. The state returns to Idle and the layer is restored only once the
	/// move completes.
	/// </summary>
	void ReturnToSpot()
	{
		if (done)	return;
		transform.DOScale(originalScale, 0.25f);
		transform.DORotate(originalRotation, 0.25f);
		transform.DOMove(originalPos, 0.25f).OnComplete(()=>
		{
			SetState(State.Idle);
			Util.SetLayerRecursively(gameObject, originalLayer);
		});
	}

	void Collect()
	{
		if (done)
			return;
		done = true;
		StartCoroutine(FlyToUICR());
	}

	/// <summary>
	/// Skips the tap path: the object is placed at screen center and waits until neither the rescue
	/// UI nor the crew-joins UI is open, then flies to the crew button.
	/// </summary>
	public IEnumerator ForceScreenCenterCR()
	{
		if (flyToUI == null)
			yield break;

		done = true;
		flyToUI.ForcePlaceAtScreenCenter();
		SetState(State.Rescue);
		yield return new WaitUntil(() => !(UIMgr.IsOpen(UIRescue.uiName) || UIMgr.IsOpen(UICrewJoins.uiName)));

		var uiBase = UIBase.current;
		if (uiBase != null && uiBase.CrewButton != null)
		{
			yield return flyToUI.ToButtonCR(uiBase.CrewButton, OnFlyComplete);
		}
	}

	IEnumerator FlyToUICR()
	{
		// The 0.25 s wait uses scaled time. A crew member flies only when a crew button exists,
		// while passengers fly to the ship and also raise the castaway event.
		yield return new WaitForSeconds(0.25f);
		if (flyToUI != null)
		{
			if (type == Type.Crew)
			{
				var uiBase = UIBase.current;
				if (uiBase != null && uiBase.CrewButton != null)
				{
					flyToUI.FlyTo(uiBase.CrewButton, OnFlyComplete, WaitUICR);
				}
			}
			else
			{
				flyToUI.FlyTo(Level.current.TheShip.gameObject, OnFlyComplete, WaitUICR);
				EventBus.Instance.CastawayRescued(this);
			}
		}
		yield return null;
	}

	void OnFlyComplete()
	{
		// Restores normal time scale over 0.5 s of real time, then raises CrewDestroy for this
		// object.
		GameplayTime.SetTimeScale(1, true);
		EventBus.Instance.CrewDestroy(this);
	}

	public void Hired()
	{
		SetState(State.Hired);

		if (type == Type.Passenger)
		{
			StartCoroutine(DelayedShowRewards());
		}
	}

	IEnumerator DelayedShowRewards()
	{
		if (CachedReward == null)
			yield break;

		yield return new WaitForSeconds(1);

		Vector3 pos = Level.current.TheShip.transform.position;

		yield return null;
	}

	/// <summary>
	/// Cancels any flight in progress. After 1 s WaitRejectedCR clears done, so the object can be
	/// tapped again once it is back in place.
	/// </summary>
	public void Rejected()
	{
		SetState(State.Rejected);

		if (flyToUI != null)
		{
			flyToUI.Cancel();
		}

		StartCoroutine(WaitRejectedCR());
	}

	IEnumerator WaitRejectedCR()
	{
		yield return new WaitForSeconds(1);
		done = false;
		ReturnToSpot();
		GameplayTime.SetTimeScale(1, true);

	}

	/// <summary>
	/// Setting the same state again does nothing, so triggers and sounds do not fire twice. Without
	/// an animator the state is still stored, but animations, sounds, ripple hiding and the inUI
	/// flag are all skipped.
	/// </summary>
	public void SetState(State state)
	{
		if (currState == state)
			return;

		currState = state;

		if (animator == null)
			return;

		switch (currState)
		{
			case State.Idle:
				PlayIdleAnim();
				break;
			case State.Attention:
				animator.SetTrigger("Waiting");
				break;
			case State.Rescue:
				if (surfaceStand != null)
				{
					surfaceStand.ShowRipples(false);
				}
				animator.SetTrigger("Drag");
				break;
			case State.Hired:
				animator.SetTrigger("Hired");
				AudioMgr.Instance.PlaySFX(hiredSound.Random());
				break;
			case State.Rejected:
				animator.SetTrigger("Denied");
				AudioMgr.Instance.PlaySFX(rejectedSound.Random());
				break;
			case State.UIIdle:
				// inUI stays set from here on, so later OnSpawn calls skip the idle animation.
				inUI = true;
				if (surfaceStand != null)
				{
					surfaceStand.ShowRipples(false);
				}
				animator.SetTrigger("InUI");
				break;

		}
	}
	void PlayIdleAnim()
	{
		if (animator == null)	return;
		// onWater is sampled in OnSpawn, so the object keeps the choice made at spawn time.
		animator.SetTrigger(onWater ? "Swimming" : "Standing");
		if (surfaceStand != null)
		{
			surfaceStand.Place();
		}
	}
	public void AnimEvtAttention()
	{
		// The AudioSource is only checked for presence; the chosen help clip is played through
		// AudioMgr.
		if (attentionSound != null)
		{
			int index = UnityEngine.Random.Range(0, helpSound.Count);
			AudioMgr.Instance.PlaySFX(helpSound[index]);
		}
	}

	/// <summary>
	/// Opens the rescue UI for this object and waits until it closes; FlyTo receives this
	/// coroutine.
	/// </summary>
	IEnumerator WaitUICR()
	{
		yield return StartCoroutine(UIMgr.OpenAndWaitCR(UIRescue.Open(this)));
	}
}
