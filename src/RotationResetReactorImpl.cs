/*
 * Returns this object's rotation to resetReference's rotation, or to a cached rotation when there
 * is none. It does this either instantly or through a coroutine that slerps a little each frame.
 * The cache is taken at Start and, if cacheOnEnable is set, again on activation. Only one slerp
 * runs at a time; deactivation stops it and clears the busy flag.
 */
using UnityEngine;
using System.Collections;

public abstract class RotationResetReactorImpl : FireReactorBase {

	public float speed = 1;
	public float angleThreshold = 1;

	public Transform resetReference = null;
    public bool instant = false;
    public bool cacheOnEnable;

	private Quaternion initialRotation = Quaternion.identity;
	
	private bool processingRotation = false;

    private void Start()
    {
        this.initialRotation = this.transform.rotation;
    }
	
	protected override void ActivateBehavior ()
	{
		if (cacheOnEnable)
			initialRotation = transform.rotation;
	}

	public override void Fire()
	{
		ChangeOrientation();
	}
	
	void ChangeOrientation()
	{

		if (resetReference != null) {
			if (instant) {
				this.transform.rotation = resetReference.rotation;
			}
			else
				StartCoroutine("ApplySlerp", resetReference.rotation);
		} else {
			if (instant) {
				this.transform.rotation = initialRotation;
			}
			else
				StartCoroutine("ApplySlerp", initialRotation);
		}
	}
	
	IEnumerator ApplySlerp(Quaternion endRotation)
	{
		// A second call while one slerp is running only logs an error and starts nothing.
		if(!processingRotation)
		{
			processingRotation = true;
			
			while(Quaternion.Angle(transform.rotation, endRotation) > angleThreshold)
			{ 
				// Slerping by deltaTime × speed closes that fraction of the remaining angle each
				// frame, so the motion slows near the end. Once the angle is under angleThreshold,
				// the rotation is snapped to the target.
				transform.rotation = Quaternion.Slerp(transform.rotation, endRotation, Time.deltaTime * speed);
				
				if(Quaternion.Angle(transform.rotation, endRotation) < angleThreshold)	
				{
					BehaviorBase.Log(GetType().ToString() + " [" + GetInstanceID() + " ]- Hard Set");
					this.transform.rotation = endRotation;
				}
				
				yield return null;
				
			}
			
			BehaviorBase.Log(GetType().ToString() + " [" + GetInstanceID() + " ]- Finished Processing......");
			processingRotation = false;
		}
		else
		{
			Debug.LogError (GetType().ToString() + " [" + GetInstanceID() + " ]- Rotation Processing....");
		}
		
	}
	
	protected override void DeactivateBehavior()
	{
		StopCoroutine("ApplySlerp");
		processingRotation = false;
	}
	
	protected override void DoOnDestroy()
	{
		StopCoroutine("ApplySlerp");
	}

}
