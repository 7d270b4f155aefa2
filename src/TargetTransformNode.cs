/*
 * Exposes the handler target's local position, local rotation as Euler angles in degrees, and
 * local scale as three Vector3 outputs. Each is read fresh from the target's transform when
 * pulled.
 */
using UnityEngine;

public class TargetTransformNode : BehaviorNode, iObjectNode
{
	protected override void SetupHooks ()
	{
		base.SetupHooks ();
		outputs.Add ("pos", new Vector3OutHook (this, GetPosition));
		outputs.Add ("rot", new Vector3OutHook (this, GetRotation));
		outputs.Add ("scale", new Vector3OutHook (this, GetScale));
	}	
	
	public override void CheckRequirements ()
	{
		outputs ["pos"].hookState = HookState.Required;
		outputs ["rot"].hookState = HookState.Required;
		outputs ["scale"].hookState = HookState.Required;
		
		// All three start Required. Once any one is connected all three become Enabled, so at
		// least one must be used and the rest are optional.
		if(outputs["pos"].GetHook() != null || outputs["rot"].GetHook() != null || outputs["scale"].GetHook() != null)
		{
			outputs ["pos"].hookState = HookState.Enabled;
			outputs ["rot"].hookState = HookState.Enabled;
			outputs ["scale"].hookState = HookState.Enabled;
		}
		
		base.CheckRequirements ();
	}

	public Vector3 GetPosition (NodeHookBase hook)
	{
		return tree.handler.GetTarget().transform.localPosition;
	}
	public Vector3 GetRotation (NodeHookBase hook)
	{
		return tree.handler.GetTarget().transform.localRotation.eulerAngles;
	}
	public Vector3 GetScale (NodeHookBase hook)
	{
		return tree.handler.GetTarget().transform.localScale;
	}
}
