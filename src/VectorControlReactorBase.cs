/*
 * Reactor base whose vector control callbacks default to no-ops, so subclasses override only the
 * ones they need.
 */
using UnityEngine;

public abstract class VectorControlReactorBase : ReactorBase {
	public virtual void Control(VectorControlTriggerBase trigger, Vector3 vector) {}
	public virtual void ControlBegin(VectorControlTriggerBase trigger) {}
	public virtual void ControlEnd(VectorControlTriggerBase trigger) {}
}
