/*
 * Exposes the delta of a pinch gesture on the node's object as a scaled float output. Activate
 * registers OnPinch, together with minDOT and minDistance, with a BehaviorNodeObjectHelper on the
 * tree's own game object. OnPinch stores the latest delta only when the gesture's selection is the
 * node's object. GetDelta reads that value on demand.
 */
using UnityEngine;
using Newtonsoft.Json;

public class ObjectPinchTriggerNode : BehaviorNode, iTriggerNode 
{
	float delta;
	public float minDOT                      = -0.7f;
	public float minDistance                 = 5f;
	public float speed                       = 1f;

	public ObjectPinchTriggerNode() : base() { }

	protected override void SetupHooks()
	{
		base.SetupHooks();

		AddObjectInHook();

		outputs.Add("delta", new FloatOutHook(this, GetDelta));
	}

	public override void CheckRequirements()
	{
		inputs["object"].hookState             = HookState.Required;
		outputs["delta"].hookState             = HookState.Required;

		base.CheckRequirements();
	}

	protected override void Activate()
	{
		base.Activate();

		if(tree.gameObject == null)
			return;

		BehaviorNodeObjectHelper helper        = tree.gameObject.GetComponent<BehaviorNodeObjectHelper>();
		if(helper == null)
			helper                         = tree.gameObject.AddComponent<BehaviorNodeObjectHelper>();

		if(helper != null)
			helper.RegisterPinch(minDOT, minDistance, OnPinch);
	}

	public void OnPinch(PinchGesture gesture)
	{
		if(!Alive)
		   return;

		if(Object != null && gesture.Selection == Object)
		{
			delta                              = gesture.Delta;	
		}
	}

	public float GetDelta(NodeHookBase hook)
	{
		// The stored delta is divided by 100 and multiplied by speed, so a delta of 50 with speed
		// 2 gives 1. The value is never reset and keeps the last matching delta.
		return delta/100 * speed;
	}
}
