/*
 * Each fire runs the next reactor in fires and wraps to the first after the last; ResetBehavior
 * returns to the first.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class SequenceReactorImpl: FireReactorBase {

	public List<FireReactorBase> fires = new List<FireReactorBase>();

	int index = 0;
	
	public override void Fire()
	{
		if(this.fires.Count != 0)
		{
			this.fires[index].Fire();
			index++;
			if(index >= this.fires.Count)
				index = 0;
		}
		else
		{
			Debug.LogError(GetType().ToString() + " [ " + GetInstanceID().ToString() + " ] There is no reactor!");
		}
	}
	
	public override void ResetBehavior()
	{
		base.ResetBehavior();
		this.index = 0;
	}
}
