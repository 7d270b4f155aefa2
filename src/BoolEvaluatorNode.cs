/*
 * Routes a boolean to one of two triggers. Each value arriving on the "boolean" input fires "true"
 * or "false", and a warning is logged when the chosen trigger has nothing connected.
 */
using UnityEngine;
using Newtonsoft.Json;

public class BoolEvaluatorNode : BehaviorNode, iReactorNode {

	private const string TRUE_TRIGGER_WARNING = "True trigger not hooked in";
	private const string FALSE_TRIGGER_WARNING = "False trigger not hooked in";



	public BoolEvaluatorNode() {}

	protected override void SetupHooks()
	{
		base.SetupHooks();
		inputs.Add("boolean", new BoolInHook(this, SetBoolean));
		outputs.Add("true", new TriggerHook(this));
		outputs.Add("false", new TriggerHook(this));

	}

	public override void CheckRequirements()
	{
		inputs["boolean"].hookState = HookState.Required;
		outputs["true"].hookState = HookState.Required;
		outputs["false"].hookState = HookState.Required;
		
		// Both outputs start Required, and connecting either one makes the other Enabled.
		if (outputs["true"].GetHook() != null)
		{
			outputs["false"].hookState = HookState.Enabled;
		}
		
		if (outputs["false"].GetHook() != null)
		{
			outputs["true"].hookState = HookState.Enabled;
		}
		base.CheckRequirements();
	}

	private void SetBoolean(bool newValue, NodeHookBase hook)
	{
		// Nothing is stored, so each call fires according to the value it receives.
		if (newValue)
		{
			if (outputs["true"].GetHook() != null)
			{
				(outputs["true"] as TriggerHook).Fire();
			}
			else
			{
				Debug.LogWarning(TRUE_TRIGGER_WARNING);
			}

		}
		
		else 
		{
			if (outputs["false"].GetHook() != null)
			{
				(outputs["false"] as TriggerHook).Fire();
			}
			else
			{
				Debug.LogWarning(FALSE_TRIGGER_WARNING);
			}
			
		}
		
	}
}
