/*
 * Writes the world-space distance between the tracking object and the object carrying a
 * QCARBehaviour into a float logic value on every update.
 */
using UnityEngine;

/// <summary>
/// This behavior puts the distance between two objects to a logic value.
/// </summary>
public abstract class TargetDistanceLogicValueBehaviorImpl : BehaviorBase
{
	public Transform trackingObject;
	public FloatLogicBase trackingDistance;

	private GameObject myCamera;
	private Transform cameraTransform;

	protected TargetDistanceLogicValueBehaviorImpl()
	{
	}

	public override void UpdateBehavior()
	{
		// Updates are skipped until a QCARBehaviour exists, and the lookup is retried each time.
		if (myCamera == null)
		{
			GetCamera();
			if (myCamera == null)
			{
				return;
			}
		}

		// Measured in world units, so the distance does not change with either object's scale.
		float targetDistance = Vector3.Distance(trackingObject.position, cameraTransform.position);
		trackingDistance.SetValue(targetDistance);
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
