/*
 * Follows another object like FollowObjectBehaviorImpl, but with per-axis control. Activation
 * caches the transforms and may capture the starting gap as the offset. On each update, every
 * enabled group (position, rotation, scale) takes the flagged components from the target. The
 * unflagged components keep this object's own current values.
 */
using UnityEngine;

/// <summary>
/// This behavior makes the object follow another object as their own child.
/// </summary>
public abstract class FollowObjectBehaviorSuperImpl : BehaviorBase
{
	public GameObject objToFollow;
	
	public Vector3 offset;
	public bool maintainInitialOffset = true;

	public bool followTransform = true;
	public bool followRotation;
	public bool followScale;

	public bool tX = true;
	public bool tY = true;
	public bool tZ = true;

	public bool rX;
	public bool rY;
	public bool rZ;
	
	public bool sX;
	public bool sY;
	public bool sZ;

	private Transform myTransform;
	private Transform otherTransform;

	protected FollowObjectBehaviorSuperImpl()
	{
	}

	protected override void ActivateBehavior()
	{
		base.ActivateBehavior();

		myTransform = transform;
		otherTransform = objToFollow != null ? objToFollow.transform : null;

		if (maintainInitialOffset && objToFollow != null)
		{
			offset = myTransform.position - otherTransform.position;
		}
	}

	public override void UpdateBehavior()
	{
		if (objToFollow == null)
		{
			return;
		}

		if (followTransform)
		{
			// Each axis either tracks target plus offset or stays put. With tY off, target
			// (5,3,0), offset (1,1,1) and self (0,9,0) give (6,9,1).
			myTransform.position = new Vector3(
				(tX ? otherTransform.position.x + offset.x : myTransform.position.x),
				(tY ? otherTransform.position.y + offset.y : myTransform.position.y),
				(tZ ? otherTransform.position.z + offset.z : myTransform.position.z)
				);
		}
		
		if (followRotation)
		{
			// The rotation is rebuilt from Euler components of two different rotations. Euler
			// angles are read in the 0–360 range, so mixed axes can give a pose neither object
			// has.
			myTransform.rotation = Quaternion.Euler(
				(rX ? otherTransform.rotation.eulerAngles.x : myTransform.rotation.eulerAngles.x),
				(rY ? otherTransform.rotation.eulerAngles.y : myTransform.rotation.eulerAngles.y),
				(rZ ? otherTransform.rotation.eulerAngles.z : myTransform.rotation.eulerAngles.z)
				);
		}

		if (followScale)
		{
			// Local scales are mixed per axis, so only the flagged components copy the target's
			// local scale.
			myTransform.localScale = new Vector3(
				sX ? otherTransform.localScale.x : myTransform.localScale.x,
				sY ? otherTransform.localScale.y : myTransform.localScale.y,
				sZ ? otherTransform.localScale.z : myTransform.localScale.z
				);
		}
	}
}
