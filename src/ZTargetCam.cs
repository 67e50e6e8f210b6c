/*
 * Places the camera beyond the follow target, on the line from the look target through it, at a
 * set distance and height, aimed at the look target so both stay in view. Both targets are
 * flattened to Y = 0, so height is measured from Y = 0; e.g. follow at the origin and look at (0,
 * 0, 10) give a position of (0, 20, -20). Start must set both targets before any update.
 */
using UnityEngine;

public class ZTargetCam : CameraMode
{
	protected Transform lookTarget;
	protected Transform followTarget;

	public float distance = 20.0f;
	public float height = 20.0f;
	
	/// <summary>
	/// This constructor leaves transform unset, and ZTargetMiddleCam assigns it itself.
	/// </summary>
	public ZTargetCam()
	{
		
	}

	public ZTargetCam(ShipCamera camera) : base()
	{
		transform = camera.transform;
	}

	public override void Start(Transform look, Transform follow)
	{
		lookTarget = look;
		followTarget = follow;
	}

	protected override Vector3 CalcPosition()
	{
		Vector3 forwardPos = followTarget.position;
		forwardPos.y = 0.0f;

		Vector3 backwardPos = lookTarget.position;
		backwardPos.y = 0.0f;
		Vector3 backward = (forwardPos - backwardPos).normalized;
		
		return forwardPos + backward * distance + Vector3.up * height;
	}

	protected override Quaternion CalcRotation()
	{
		Vector3 lookAt = lookTarget.position - CalcPosition();
		return Quaternion.LookRotation(lookAt);
	}
}
