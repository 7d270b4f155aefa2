/*
 * Fires "destroy" when the object on its input is destroyed. Activate registers OnDestroy with a
 * BehaviorNodeObjectHelper on that object and adds the helper if it is missing.
 */
using UnityEngine;
using Newtonsoft.Json;

public class ObjectDestroyedTriggerNode : BehaviorNode, iTriggerNode 
{
	public ObjectDestroyedTriggerNode() : base() { }

	protected override void SetupHooks()
	{
		base.SetupHooks();
		inputs.Add("object", new ObjectInHook(this, false));
		outputs.Add("destroy", new TriggerHook(this));
	}

	public override void CheckRequirements()
	{
		inputs["object"].hookState          = HookState.Required;
		outputs["destroy"].hookState        = HookState.Required;

		base.CheckRequirements();
	}

	protected override void Activate()
	{
		if(Object == null)
		{
			Debug.Log("Object is null in activate");
			return;
		}

		BehaviorNodeObjectHelper helper     = Object.GetComponent<BehaviorNodeObjectHelper>();
		if(helper == null)
			helper                          = Object.AddComponent<BehaviorNodeObjectHelper>();

		if(helper != null)
			helper.RegisterDestroy(OnDestroy);
	}

	public void OnDestroy(GameObject triggerObject)
	{
		// Calls that arrive after the node is no longer Alive are dropped, and the reported object
		// must be this node's own object.
		if(!Alive)
		   return;

		if(Object == triggerObject)
		{
			(outputs["destroy"] as TriggerHook).Fire();
		}
	}
}
