/*
 * Fires "=" when "react" arrives and the two string inputs hold equal, non-empty values.
 */
using UnityEngine;

public class StringCompareNode : BehaviorNode, iReactorNode
{
	const string LHS_STRING_NAME         = "LHSString";
	const string RHS_STRING_NAME         = "RHSString";

	public StringCompareNode() : base() { }

	protected override void SetupHooks()
	{
		base.SetupHooks();

		inputs.Add("react", new ReactorHook(this, new Reaction(React)));
		inputs.Add(LHS_STRING_NAME, new StringInHook(this));
		inputs.Add(RHS_STRING_NAME, new StringInHook(this));
		outputs.Add("=", new TriggerHook(this));
	}

	public override void CheckRequirements()
	{
		inputs["react"].hookState   							= HookState.Required;
		inputs[LHS_STRING_NAME].hookState 						= HookState.Required;
		inputs[RHS_STRING_NAME].hookState 						= HookState.Required;
		outputs["="].hookState 							= HookState.Required;

		base.CheckRequirements();
	}

	public void React(NodeHookBase trigger, NodeHookBase hook)
	{
		string s1 = string.Empty;
		string s2 = string.Empty;

		// Each side must be hooked; an unhooked side logs a warning and returns before any
		// comparison.
		if(inputs[LHS_STRING_NAME].GetHook() != null)
		   s1 = (inputs[LHS_STRING_NAME] as StringInHook).GetValue();
		else 
		{
			Debug.LogWarning("You need to set first value!");
			return;
		}

		if(inputs[RHS_STRING_NAME].GetHook() != null)
		   s2 = (inputs[RHS_STRING_NAME] as StringInHook).GetValue();
		else 
		{
			Debug.LogWarning("You need to set second value!");
			return;
		}

		// Empty or null values end silently, so "" and "" do not fire "=" even though they are
		// equal. "a" and "b" log "a != b". The comparison is ordinal and case-sensitive, so "Yes"
		// and "yes" differ.
		if(!string.IsNullOrEmpty(s1) && !string.IsNullOrEmpty(s2))
		{
			if(s1 == s2)
				(outputs["="] as TriggerHook).Fire();
			else
				Debug.Log(s1 + " != " + s2);
		}
	}
}
