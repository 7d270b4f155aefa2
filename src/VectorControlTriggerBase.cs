/*
 * Vector counterpart of ControlTriggerBase that passes an unclamped Vector3 to each control
 * reactor and registers itself with them on activation. When exclusive, it holds the controller
 * slot from its first Control call until ControlDone.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class VectorControlTriggerBase : TriggerBase {
	
	public List<VectorControlReactorBase> controls = new List<VectorControlReactorBase>();
	
	protected void Control(Vector3 vector)
	{
		if(exclusive) {	
			// While holding the slot it skips the controller request; when another trigger holds
			// it, the vector is dropped.
			if(!AmExclusiveTrigger()) {
				if(SetExclusiveTrigger() == false) {
					return;
				}
			}
		}
		// Null entries log an error on each call and are skipped, while the rest still receive the
		// vector.
		foreach (VectorControlReactorBase control in controls) 
		{
			if(control!=null)
				control.Control(this, vector);
			else
				Debug.LogError("Reactor not specified in trigger.");
		}
	}
	
	protected void ControlDone() 
	{
		if(exclusive) {		
			if(AmExclusiveTrigger()) 
			{
				ReleaseExclusiveTrigger();	
			}
		}
	}
	
	
	protected override void ActivateBehavior () {
		base.ActivateBehavior ();
		
		foreach (VectorControlReactorBase control in controls) 
		{
			if(control!=null)
				control.RegisterTrigger(this);
			else
				Debug.LogError("Reactor not specified in trigger.");
		}
	}
}
