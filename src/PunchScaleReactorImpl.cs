using UnityEngine;

/// <summary>
/// Runs an iTween punch on the scale when fired.
/// </summary>
public abstract class PunchScaleReactorImpl : FireReactorBase {

	public Vector3 scale;
	public float duration;

	private bool scaling;
	private float scaleTime;
	
	public override void Fire()
	{
		if(!this.scaling)
		{
			this.scaling = true;
			this.scaleTime = 0;
		}
	}
	
	public override void UpdateBehavior()
	{
		// With a duration of zero or less, nothing happens and scaling stays set, so later fires
		// are ignored.
		if(this.scaling && this.duration > 0)
		{
			float dt = Time.deltaTime;
			if(this.scaleTime + Time.deltaTime > this.duration)
				dt = this.duration - this.scaleTime;
			
			this.scaleTime += dt;
			Vector3 currScale = this.transform.localScale;
			// A new punch is started on every frame of the duration, each time from the scale
			// restored on the next line.
			iTween.PunchScale(this.gameObject, scale, this.duration);
			this.transform.localScale = currScale;
			if(this.scaleTime >= this.duration)
				this.scaling = false;
		}
	}

	
}
