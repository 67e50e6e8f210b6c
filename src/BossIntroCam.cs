/*
 * Runs a boss intro as a camera mode. The camera flies to a fixed offset from the boss and waits
 * there until the intro UI reports done. It then flies to a point beyond the ship, on the side
 * away from the boss, looking back toward the ship. The flight itself is done by the CameraMode
 * base Update, and each finished flight calls OnSnappingFinish, which advances the state and
 * raises the ready and completed events. Start must run before any update, because the position
 * and rotation both read target.
 */
using UnityEngine;

public class BossIntroCam : CameraMode
{
	private enum State
	{
		ToBoss,
		Stay,
		ToShip,
		Done
	}

	private State currState;
	private Transform target;
	private Vector3 adjustedOffset;

	private ShipCamera shipCamera;

	public BossIntroCam(ShipCamera camera)
	{
		shipCamera = camera;
		transform = camera.transform;
	}

	public override void Start(Transform lookTarget, Transform followTarget)
	{
		currState = State.ToBoss;
		
		EventBus eventBus = EventBus.Instance; 
		if (eventBus != null)
		{
			eventBus.OnBossIntroUIDone += OnBossIntroUIDone;
		}

		target = lookTarget;
		if (target == null)
		{
			return;
		}

		Vector3 offset = ShipCameraConfig.GetInstance().bossIntroOffset;
		// TransformPoint minus position turns the config offset into a world-space vector that
		// follows the boss's rotation and scale. It is computed once here, so the boss turning
		// later does not swing the camera.
		adjustedOffset = target.TransformPoint(offset) - target.position;
	}

	public override void Stop()
	{
		EventBus eventBus = EventBus.Instance;
		if (eventBus != null)
		{
			eventBus.OnBossIntroUIDone -= OnBossIntroUIDone;
		}
	}

	protected override Vector3 CalcPosition()
	{
		return target.position + adjustedOffset;
	}

	protected override Quaternion CalcRotation()
	{
		Vector3 lookAt = target.position - transform.position;

		if (currState == State.ToShip)
		{
			// In ToShip the camera aims along the reversed offset, which is its final view
			// direction, rather than from its current position. This keeps the wanted rotation
			// fixed during the flight.
			lookAt = -adjustedOffset;
		}

		return Quaternion.LookRotation(lookAt);
	}

	public override void OnSnappingFinish()
	{
		// Only an arrival in ToBoss or ToShip advances the state; a finish in Stay or Done does
		// nothing.
		if (currState == State.ToBoss)
		{
			EventBus.Instance.BossIntroCameraReady();
			currState = State.Stay;
		}
		else if (currState == State.ToShip)
		{
			currState = State.Done;
			EventBus.Instance.BossIntroCompleted();
		}
	}

	private void OnBossIntroUIDone()
	{
		Transform defaultTarget = shipCamera.DefaultTarget;

		Vector3 fromBossToShip = defaultTarget.position - target.position;
		Vector3 cameraPos = defaultTarget.position + fromBossToShip.normalized * shipCamera.FreeRotateMode.distance + shipCamera.FreeRotateMode.height * Vector3.up;

		target = defaultTarget;
		adjustedOffset = cameraPos - target.position;

		currState = State.ToShip;
		// The free-rotate angle is taken from the same horizontal boss-to-ship direction used for
		// cameraPos.
		shipCamera.FreeRotateMode.currAngle = new Vector2(fromBossToShip.x, fromBossToShip.z).Angle360();
	}
}
