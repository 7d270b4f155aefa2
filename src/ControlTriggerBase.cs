/*
 * Sends a clamped float to each listed control reactor, with itself as the source, and registers
 * itself with every non-null reactor on activation. When exclusive, the first Control call claims
 * the controller-wide exclusive slot, and ControlDone releases it.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class ControlTriggerBase : TriggerBase {
	
	public List<ControlReactorBase> controls = new List<ControlReactorBase>();
	public float controlMin = -1f;
	public float controlMax = 1f;
	protected void Control(float val) 
	{
		if(exclusive) {	
			// A trigger that already holds the slot skips the request; if another trigger holds
			// it, the value is dropped.
			if(!AmExclusiveTrigger()) {
				if(SetExclusiveTrigger() == false) {
					return;
				}
			}
		}
		// Clamps the value to [controlMin, controlMax]; with the defaults, 1.7 becomes 1 and -3
		// becomes -1.
		if(val > controlMax) 
		{
			val = controlMax;
		}
		if(val < controlMin) 
		{
			val = controlMin;
		}
		foreach (ControlReactorBase control in controls) 
		{
			if(control!=null)
				control.Control(this, val);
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
		
		foreach (ControlReactorBase control in controls) 
		{
			if(control!=null)
				control.RegisterTrigger(this);
			else
				Debug.LogError("Reactor not specified in trigger.");
		}
	}
}
