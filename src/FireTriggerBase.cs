/*
 * Fires each listed reactor with itself as the source, after registering with every non-null
 * reactor on activation. An exclusive trigger holds the slot from a Fire until its next
 * UpdateBehavior.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class FireTriggerBase : TriggerBase {
		
	public List<FireReactorBase> fires = new List<FireReactorBase>();
	
	protected void Fire() {
		// Each exclusive fire asks the controller for the slot and stops if the request fails.
		if(exclusive) {
			if(SetExclusiveTrigger() == false) {
				return;	
			}
		}
		// An empty list only logs an error; the loop below then does nothing.
		if(fires.Count == 0) {
			Debug.LogError("Trigger has no reactors.");
		}
		foreach (FireReactorBase reactor in fires) 
		{
			if(reactor!=null)
				reactor.Fire(this);
			else
				Debug.LogError("Reactor not specified in trigger.");
		}
	}
	
	protected override void ActivateBehavior() {
		base.ActivateBehavior ();
		
		foreach (FireReactorBase reactor in fires) 
		{
			if(reactor != null) {
				reactor.RegisterTrigger(this);
			}
		}
	}
	
	/// <summary>
	/// Releases a held claim on every update and does not call the base UpdateBehavior.
	/// </summary>
	public override void UpdateBehavior () {
		if(exclusive) {
			if(AmExclusiveTrigger()) {
				ReleaseExclusiveTrigger();	
			}
		}
	}
}
