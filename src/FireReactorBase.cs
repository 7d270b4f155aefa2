/*
 * Reactor hook for a fire event; the trigger overload forwards to Fire().
 */
using UnityEngine;

public abstract class FireReactorBase : ReactorBase
{
	public virtual void Fire ( ) {}
	public virtual void Fire (FireTriggerBase trigger) { Fire(); }
}
