/*
 * Base for reactors: keeps each trigger registered with it at most once, and the experience
 * handler given to it.
 */
using System;
using System.Collections.Generic;

public abstract class ReactorBase : BehaviorBase, iExperienceHandlerSubscriber
{
	protected IExperienceServicer handler;
    protected List<TriggerBase> triggers = new List<TriggerBase> ();
    public List<TriggerBase> Triggers { get { return triggers; } }

    public void ClearTriggers ()
    {
        triggers.Clear ();
    }
	
	public void SetExperienceHandler (object obj) {
		// An object that does not implement IExperienceServicer leaves handler null.
		handler = obj as IExperienceServicer;
	}

	public void RegisterTrigger (TriggerBase trigger) {
		if(!triggers.Contains(trigger))
			triggers.Add(trigger);
	}
}
