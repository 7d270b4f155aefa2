using UnityEngine;

/// <summary>
/// This behavior makes the object look at another object.
/// </summary>
public abstract class LookAtObjectBehaviorImpl : BehaviorBase
{
	public GameObject lookObject;

	protected LookAtObjectBehaviorImpl()
	{
	}

	public override void UpdateBehavior()
	{
		// With no look object set, the rotation is left unchanged.
		if (lookObject != null)
		{
			gameObject.transform.LookAt(lookObject.transform);
		}
	}
}
