/*
 * Rotates this object by angles, instantly when duration is not positive, otherwise spread over
 * duration seconds in UpdateBehavior. Fires during a rotation are ignored.
 */
using UnityEngine;

public abstract class RotateReactorImpl : FireReactorBase {
	
	public Vector3 angles;
	public float duration;
	
	private bool rotate = false;
	private float rotTime;

	public override void Fire()
	{
        if (!rotate)
        {
            if (duration > 0)
            {
                rotate = true;
                rotTime = 0;
            }
            else
            {
                this.transform.Rotate(angles);
            }
		}
	}
	
	public override void UpdateBehavior()
	{
		if(this.rotate)
		{
			float dt = Time.deltaTime;
			if(this.rotTime + Time.deltaTime > this.duration)
				dt = this.duration - this.rotTime;
			
			// Each step is this frame's share of the total; for example, angles 90, duration 2 and
			// dt 0.5 give 22.5 degrees.
			Vector3 change = angles * (dt/duration);

			this.transform.Rotate(change);
		
			this.rotTime += dt;
			if(this.rotTime >= this.duration)
				this.rotate = false;
		}
	}

}
