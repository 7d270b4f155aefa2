using UnityEngine;

/// <summary>
/// This behavior rotates the object towards an object.
/// </summary>
public abstract class RotateTowardsObjectImpl : BehaviorBase
{
	/// <summary>
	/// Setting target camera true overrides designating a target object
	/// </summary>
	public bool targetCamera;
	public Transform target;

	/// <summary>
	/// Identifies which axis will be locked and at what angle the axis should sit when the object
	/// is rotated towards the target location. Default collapsed in inspector since these values
	/// are only used in conjunction with the 'xLock', 'yLock', and 'zLock' booleans which are also
	/// by default collapsed in the inspector.
	/// </summary>
	[HideInInspector]
	public bool xLock;
	[HideInInspector]
	public bool yLock;
	[HideInInspector]
	public bool zLock;
	[HideInInspector]
	public float xlockAngle;
	[HideInInspector]
	public float ylockAngle;
	[HideInInspector]
	public float zlockAngle;

	public Vector3 worldUpDirection = new Vector3(0f, 1f, 0f);

	/// <summary>
	/// Specifies how quickly the object should rotate to align itself with the target object.
	/// </summary>
	[Range(0f, 1f)]
	public float speed = 1f;

	protected RotateTowardsObjectImpl()
	{
	}

	protected override void ActivateBehavior()
	{
		// The camera replaces any assigned target, which is the override described above.
		if (targetCamera)
		{
			GetCamera();
		}

		base.ActivateBehavior();
	}

	/// <summary>
	/// This runs in LateUpdate rather than UpdateBehavior, so it rotates whether or not the
	/// behavior is active, and does nothing while target is null.
	/// </summary>
	private void LateUpdate()
	{
		if (target == null)
		{
			return;
		}
		LookAtObject(target, worldUpDirection);
	}

	/// <summary>
	/// Finds the camera if camera is target. Stores Camera's transform as the target object to follow around
	/// </summary>
	private void GetCamera()
	{
		QCARBehaviour qcar = FindObjectOfType(typeof(QCARBehaviour)) as QCARBehaviour;
		if (qcar != null) target = qcar.gameObject.transform;
	}

	/// <summary>
	/// Rotates an object towards another object.
	/// </summary>
	/// <param name='targetLocation'>
	/// Target location.
	/// </param>
	/// <param name='upDirection'>
	/// Up direction.
	/// </param>
	private void LookAtObject(Transform targetLocation, Vector3 upDirection)
	{
		var relativePos = targetLocation.position - transform.position;
		// If the target is at this object's position, relativePos is zero and there is no look
		// direction.
		var lookRotation = Quaternion.LookRotation(relativePos, upDirection);

		// this verbose ordeal is necessary due to Quaternions being read-only and unable to be changed directly.
		// The Euler of the quaternion rotation needs to be gathered and modified when a direction is locked.
		if (xLock)
		{
			// Locks are applied in X, Y, Z order, each on Euler angles that have been re-derived
			// from the previous result.
			lookRotation = Quaternion.Euler(new Vector3(xlockAngle, lookRotation.eulerAngles.y, lookRotation.eulerAngles.z));
		}
		if (yLock)
		{
			lookRotation = Quaternion.Euler(new Vector3(lookRotation.eulerAngles.x, ylockAngle, lookRotation.eulerAngles.z));
		}
		if (zLock)
		{
			lookRotation = Quaternion.Euler(new Vector3(lookRotation.eulerAngles.x, lookRotation.eulerAngles.y, zlockAngle));
		}

		// Speed times 100 times deltaTime is the Slerp factor. At speed 1 and 60 fps that is about
		// 1.67, which Slerp clamps to 1, so the turn is instant. At speed 0.01 about 1.67% of the
		// remaining angle is covered each frame.
		transform.rotation = Quaternion.Slerp(transform.rotation, lookRotation, Time.deltaTime * (speed * 100f));
	}
}
