/*
 * Places the camera at the target's position, facing the target's forward direction; Start must
 * set the target before any update.
 */
using UnityEngine;

public class FirstPersonCam : CameraMode
{
	private Transform target;

	public FirstPersonCam(ShipCamera camera)
	{
		transform = camera.transform;
	}

	public override void Start(Transform lookTarget, Transform followTarget)
	{
		target = lookTarget;
	}

	protected override Vector3 CalcPosition()
	{
		return target.position;
	}

	protected override Quaternion CalcRotation()
	{
		Vector3 lookAt = target.forward;
		return Quaternion.LookRotation(lookAt);
    }
}
