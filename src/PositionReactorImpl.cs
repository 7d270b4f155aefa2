/*
 * Moves this object's local position linearly, over duration seconds, from where it was at fire
 * time to pos. The motion advances in UpdateBehavior, and fires during a move are ignored.
 */
using UnityEngine;

public abstract class PositionReactorImpl : FireReactorBase {

	public Vector3 pos;
	public float duration;

	private bool moving;
	private float moveTime;
	private Vector3 initialPos;
	
	public override void Fire()
	{
		if(!this.moving)
		{
			this.moving = true;
			this.moveTime = 0;
			this.initialPos = this.transform.localPosition;
		}
	}
	
	public override void UpdateBehavior()
	{
		if(this.moving)
		{
			if(this.duration > 0)
			{
				float dt = Time.deltaTime;
				// The last step is clamped so moveTime ends exactly at duration. For example,
				// duration 1, moveTime 0.98 and deltaTime 0.05 give a step of 0.02.
				if(this.moveTime + Time.deltaTime > this.duration)
					dt = this.duration - this.moveTime;
				
				this.moveTime += dt;
				Vector3 localPos = new Vector3();
				localPos.x = Mathf.Lerp(this.initialPos.x,this.pos.x,this.moveTime/this.duration);
				localPos.y = Mathf.Lerp(this.initialPos.y,this.pos.y,this.moveTime/this.duration);
				localPos.z = Mathf.Lerp(this.initialPos.z,this.pos.z,this.moveTime/this.duration);
				this.transform.localPosition = localPos;
				if(this.moveTime >= this.duration)
					this.moving = false;
			}
			else
			{
				// A zero or negative duration jumps straight to pos at the next update.
				this.transform.localPosition = pos;
				this.moving = false;
			}
		}
	}
}
