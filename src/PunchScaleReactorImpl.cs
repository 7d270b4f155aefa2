/*
 * Starts an iTween punch-scale of scale over duration when fired. UpdateBehavior keeps a timer so
 * later fires are ignored until duration has elapsed.
 */
using UnityEngine;

public abstract class PunchScaleReactorImpl : FireReactorBase {

	public Vector3 scale;
	public float duration;

	private bool scaling;
	private float scaleTime;
	private bool punched;
	
	public override void Fire()
	{
		if(!this.scaling)
		{
			this.scaling = true;
			this.scaleTime = 0;
			this.punched = false;
		}
	}
	
	public override void UpdateBehavior()
	{
		// With a duration of zero or less nothing runs and scaling stays set, so later fires are
		// ignored.
		if(this.scaling && this.duration > 0)
		{
			float dt = Time.deltaTime;
			if(this.scaleTime + Time.deltaTime > this.duration)
				dt = this.duration - this.scaleTime;
			
			this.scaleTime += dt;
			Vector3 currScale = this.transform.localScale;
			// The punch is started once, on the first frame of the duration.
			if(!this.punched)
			{
				this.punched = true;
				iTween.PunchScale(this.gameObject, scale, this.duration);
			}
			this.transform.localScale = currScale;
			if(this.scaleTime >= this.duration)
				this.scaling = false;
		}
	}

	
}
