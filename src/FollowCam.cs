/*
 * Keeps the camera at a fixed world-space offset from the target, looking at it; the offset does
 * not turn with the target.
 */
using UnityEngine;

public class FollowCam : CameraMode
{
	public Vector3 offset;
	private Transform target;

	public FollowCam(ShipCamera camera)
	{
		transform = camera.transform;
	}

	public override void Start(Transform lookTarget, Transform followTarget)
	{
		target = lookTarget;
	}

	protected override Vector3 CalcPosition()
	{
		return target.position + offset;
	}

	protected override Quaternion CalcRotation()
	{
		// Aiming from the computed position rather than the current one keeps the wanted rotation
		// fixed while the base class flies the camera in.
		Vector3 lookAt = target.position - CalcPosition();
		return Quaternion.LookRotation(lookAt);
	}
}
