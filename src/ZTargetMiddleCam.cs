/*
 * Frames the follow and look targets from the side: it aims at their flattened midpoint and sits
 * at distance and height from it, turned 90 degrees about Y from the line between them.
 */
using UnityEngine;


public class ZTargetMiddleCam : ZTargetCam
{
	public ZTargetMiddleCam(ShipCamera camera) : base()
	{
		transform = camera.transform;
	}

	protected override Vector3 CalcPosition()
	{
		Vector3 shipPos = followTarget.position;
		shipPos.y = 0.0f;

		Vector3 bulletPos = lookTarget.position;
		bulletPos.y = 0.0f;

		Vector3 shipToBullet = bulletPos - shipPos;

		Vector3 lookAt = CalcLookAt();
		// Rotating by -90 degrees about Y always picks the same side of the line; e.g. a ship at
		// the origin and a bullet at (0, 0, 10) give -X and a position of (-20, 20, 5).
		Vector3 backward = Quaternion.AngleAxis(-90.0f, Vector3.up) * shipToBullet.normalized;

		return lookAt + backward * distance + Vector3.up * height;
	}

	protected override Quaternion CalcRotation()
	{
		Vector3 lookAt = CalcLookAt();
		Vector3 toLookAt = lookAt - CalcPosition();

		return Quaternion.LookRotation(toLookAt);
	}

	private Vector3 CalcLookAt()
	{
		Vector3 shipPos = followTarget.position;
		shipPos.y = 0.0f;

		Vector3 bulletPos = lookTarget.position;
		bulletPos.y = 0.0f;
		Vector3 shipToBullet = bulletPos - shipPos;

		// The midpoint of the flattened targets, so its Y is always 0.
		return shipPos + 0.5f * shipToBullet;
	}
}
