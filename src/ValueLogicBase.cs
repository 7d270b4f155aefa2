/*
 * Abstract stored-value contract whose subclasses call Fire after a change. Fire calls the
 * parameterless Fire on each listed reactor, with no trigger passed.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class ValueLogicBase : BehaviorBase {
	
	public abstract string GetValueAsString();
	public abstract System.Object GetValue();
	public abstract void SetValue (System.Object newValue);
	
	
	public List<FireReactorBase> fires = new List<FireReactorBase>();
	
	protected void Fire() 
	{
		// With no reactors it returns quietly, where FireTriggerBase logs an error in the same
		// case.
		if(fires.Count == 0) {
			return;
		}
		foreach (FireReactorBase reactor in fires) 
		{
			if(reactor != null) {
				reactor.Fire();	
			} else{
				Debug.LogError("Reactor not specified in trigger.");}
		}
	}
}
