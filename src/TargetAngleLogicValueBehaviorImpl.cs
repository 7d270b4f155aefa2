/*
 * Writes the camera's direction, as seen from the tracking object, into up to three float logic
 * values. Each angle is an Atan2 of two components of the camera position in the tracking object's
 * local space.
 */
using UnityEngine;

/// <summary>
/// This behavior puts the angle between two objects in directions (x,y,z) to a logic value.
/// </summary>
public abstract class TargetAngleLogicValueBehaviorImpl : BehaviorBase
{
	public Transform trackingObject;
	public FloatLogicBase angleXZ;
	public FloatLogicBase angleYZ;
	public FloatLogicBase angleXY;

	private GameObject myCamera;
	private Transform cameraTransform;

	protected TargetAngleLogicValueBehaviorImpl()
	{
	}

	public override void UpdateBehavior()
	{
		// Nothing is written until a QCARBehaviour is found, and the search repeats on each
		// update.
		if (myCamera == null)
		{
			GetCamera();
			if (myCamera == null)
			{
				return;
			}
		}

		if (angleXZ != null)
		{
			// Local space includes the tracking object's rotation, position and scale.
			Vector3 direction = trackingObject.InverseTransformPoint(cameraTransform.position);
			// The angle is measured from local forward toward local right, in the -180 to 180
			// range. A camera at local (1,0,1) gives 45, and one straight behind gives 180.
			float targetAngle = Mathf.Atan2(direction.x, direction.z) * Mathf.Rad2Deg;
			angleXZ.SetValue(targetAngle);
		}

		if (angleYZ != null)
		{
			Vector3 direction = trackingObject.InverseTransformPoint(cameraTransform.position);
			float targetAngle = Mathf.Atan2(direction.y, direction.z) * Mathf.Rad2Deg;
			angleYZ.SetValue(targetAngle);
		}

		if (angleXY != null)
		{
			Vector3 direction = trackingObject.InverseTransformPoint(cameraTransform.position);
			// The arguments are x then y, so this angle is measured from local up toward local
			// right.
			float targetAngle = Mathf.Atan2(direction.x, direction.y) * Mathf.Rad2Deg;
			angleXY.SetValue(targetAngle);
		}
	}

	private void GetCamera()
	{
		QCARBehaviour qcar = FindObjectOfType(typeof (QCARBehaviour)) as QCARBehaviour;
		if (qcar != null) myCamera = qcar.gameObject;
		if (myCamera != null)
		{
			cameraTransform = myCamera.transform;
		}
	}
}
