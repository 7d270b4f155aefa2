/*
 * Reactor hooks for a float control value; the trigger overload of Control forwards to the plain
 * one unless a subclass overrides it.
 */
using UnityEngine;

public abstract class ControlReactorBase : ReactorBase
{
	public virtual void Control (float val) {}
	public virtual void Control (ControlTriggerBase trigger, float val) { Control(val); }
	public virtual void ControlBegin (ControlTriggerBase trigger) {}
	public virtual void ControlEnd (ControlTriggerBase trigger) {}
}
