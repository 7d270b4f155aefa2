/*
 * When fired, sets this object's local rotation to the Euler angles in angles.
 */
using UnityEngine;

public abstract class SetRotationReactorImpl : FireReactorBase {

	public Vector3 angles;
	
	public override void Fire()
	{
        base.transform.localRotation = Quaternion.Euler(this.angles.x, this.angles.y, this.angles.z);
		
	}

}
