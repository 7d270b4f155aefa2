/*
 * Fires "enable" or "disable" when the node's object is enabled or disabled. Activate registers
 * the Enabled and Disabled callbacks with a BehaviorNodeObjectHelper on the object and adds the
 * helper if it is missing. Each callback ignores calls once the node is not Alive, and fires only
 * when the reported object is the node's own.
 */
using UnityEngine;
using Newtonsoft.Json;

public class ObjectEnableDisableTriggerNode : BehaviorNode, iTriggerNode 
{
	public ObjectEnableDisableTriggerNode() : base() { }

	protected override void SetupHooks()
	{
		base.SetupHooks();

		AddObjectInHook();

		outputs.Add("enable", new TriggerHook(this));
		outputs.Add("disable", new TriggerHook(this));
	}

	public override void CheckRequirements()
	{
		inputs["object"].hookState = HookState.Required;

		outputs["enable"].hookState = HookState.Required;
		outputs["disable"].hookState = HookState.Required;

		base.CheckRequirements();
	}

	protected override void Activate()
	{
		// Without an object nothing is registered, so neither output can fire.
		if(Object == null)
			return;

		BehaviorNodeObjectHelper helper     = Object.GetComponent<BehaviorNodeObjectHelper>();
		if(helper == null)
			helper                          = Object.AddComponent<BehaviorNodeObjectHelper>();

		if(helper != null)
		{
			helper.RegisterEnableEvent(Enabled);
			helper.RegisterDisableEvent(Disabled);
		}
	}

	public void Enabled(GameObject triggerObject)
	{
		if(!Alive)
		   return;

		if(Object == triggerObject)
		{
			(outputs["enable"] as TriggerHook).Fire();
		}
	}

	public void Disabled(GameObject triggerObject)
	{
		if(!Alive)
		   return;

		if(Object == triggerObject)
		{
			(outputs["disable"] as TriggerHook).Fire();
		}
	}
}
