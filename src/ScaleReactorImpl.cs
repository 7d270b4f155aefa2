/*
 * Lerps the chosen axes of this object's local scale from their value at fire time to scale over
 * duration seconds. When duration is not positive, the new values apply at the next update.
 * Unselected axes keep whatever value they have each frame, and fires during a scale are ignored.
 */
using UnityEngine;

public abstract class ScaleReactorImpl : FireReactorBase {

	public Vector3 scale = Vector3.one;
	public float duration;
	public bool scaleX;

	public bool scaleY;
	public bool scaleZ;
	
	private bool scaling;
	private float scaleTime;
	
	private Vector3 initialScale;
	
	public override void Fire()
	{
		if(!this.scaling)
		{
			this.scaling = true;
			this.scaleTime = 0;
			this.initialScale = this.transform.localScale;
		}
	}
	
	public override void UpdateBehavior()
	{
		if(this.scaling)
		{
			if(this.duration > 0)
			{
				float dt = Time.deltaTime;
				// The last step is clamped so scaleTime stops at duration. For example, duration
				// 0.5, scaleTime 0.48 and deltaTime 0.05 give a step of 0.02 and land at t = 1.
				if(this.scaleTime + Time.deltaTime > this.duration)
					dt = this.duration - this.scaleTime;
				
				this.scaleTime += dt;
				// The current scale is read fresh each frame, so other changes to unselected axes
				// are kept.
				Vector3 localScale = new Vector3(this.transform.localScale.x,this.transform.localScale.y,this.transform.localScale.z);
				if(this.scaleX)
					localScale.x = Mathf.Lerp(this.initialScale.x,this.scale.x,this.scaleTime/this.duration);
				if(this.scaleY)
					localScale.y = Mathf.Lerp(this.initialScale.y,this.scale.y,this.scaleTime/this.duration);
				if(this.scaleZ)
					localScale.z = Mathf.Lerp(this.initialScale.z,this.scale.z,this.scaleTime/this.duration);

				this.transform.localScale = localScale;
				if(this.scaleTime >= this.duration)
					this.scaling = false;
			}
			else
			{
				Vector3 localScale = new Vector3(this.transform.localScale.x,this.transform.localScale.y,this.transform.localScale.z);
				if(this.scaleX)
					localScale.x = this.scale.x;
				if(this.scaleY)
					localScale.y = this.scale.y;
				if(this.scaleZ)
					localScale.z = this.scale.z;
				
				this.transform.localScale = localScale;
				this.scaling = false;
			}
		}
	}
}
