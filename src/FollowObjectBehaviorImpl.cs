/*
 * Keeps this object at a fixed offset from another object. Activation caches both transforms and
 * may capture the current gap as the offset. Each update then copies position plus offset, and
 * optionally rotation and local scale.
 */
using UnityEngine;

/// <summary>
/// This behavior makes the object follow another object as their own child.
/// </summary>
public abstract class FollowObjectBehaviorImpl : BehaviorBase
{
	public GameObject objToFollow;
	public Vector3 offset;
	public bool maintainInitialOffset = true;

	public bool followTransform = true;
	public bool followRotation;
	public bool followScale;

	private Transform myTransform;
	private Transform otherTransform;

	protected FollowObjectBehaviorImpl()
	{
	}

	protected override void ActivateBehavior()
	{
		base.ActivateBehavior();

		myTransform = transform;
		otherTransform = objToFollow != null ? objToFollow.transform : null;

		// Replaces the inspector offset with the current world gap. Self at (2,0,0) and target at
		// (0,0,1) give (2,0,-1).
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
			// The offset stays in world space and does not turn with the target's rotation.
			myTransform.position = otherTransform.position + offset;
		}
		
		if (followRotation)
		{
			myTransform.rotation = otherTransform.rotation;
		}

		if (followScale)
		{
			myTransform.localScale = otherTransform.localScale;
		}
	}
}
