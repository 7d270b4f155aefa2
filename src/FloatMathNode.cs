/*
 * Relays float arithmetic: inputs a and b feed four outputs, each computed on demand when its hook
 * is read. Each getter calls SetupValues to pull fresh values into the shared temp fields. A
 * getter returns NaN when an input is unconnected or, for division, when b is zero.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

public class FloatMathNode: BehaviorNode, iRelayNode
{
	[JsonIgnore]
	private const string INPUT_VALUE_ERROR = "Need both input values!";
	
	[JsonIgnore]
	private const string DIVISION_BY_ZERO_ERROR = "Second Value can not be 0!";
	
	[JsonIgnore]
	private float tempLHS;
	
	[JsonIgnore]
	private float tempRHS;
	
	public FloatMathNode ()
	{}
	
	protected override void SetupHooks() 
	{
		base.SetupHooks ();
		
		// The base's object input is removed when present, so the node takes no object input.
		if(inputs.ContainsKey ("object"))
		{
			inputs.Remove ("object");
		}
		
		inputs.Add("a", new FloatInHook(this));
		inputs.Add("b", new FloatInHook(this));
		outputs.Add("+", new FloatOutHook(this, GetAddResult));
		outputs.Add("-", new FloatOutHook(this, GetSubstractResult));
		outputs.Add("*", new FloatOutHook(this, GetMultiplyResult));
		outputs.Add("/", new FloatOutHook(this, GetDivideResult));
	}

	public override void CheckRequirements() 
	{
		inputs["a"].hookState = HookState.Required;
		inputs["b"].hookState = HookState.Required;

		// Every output starts as Required, so a node with no connected output flags all four.
		foreach(NodeHookBase conHook in outputs.Values) 
		{	
			if (conHook != null) {

				conHook.hookState = HookState.Required;
			}
		}		
		
		// A connected output relaxes all other outputs to Enabled, so one connection is enough;
		// with two or more connected, each relaxes the others and all end up Enabled.
		foreach(NodeHookBase conHookA in outputs.Values) 
		{
			if (conHookA != null)
			{
				if (conHookA.GetHook() != null)
				{
					foreach(NodeHookBase conHookB in outputs.Values) {
						if (conHookA.Equals(conHookB)) {}
						else 
						{
							if (conHookB != null)
							{
								conHookB.hookState = HookState.Enabled;
							}
						}
					}	
				}
			}
		}
		
		base.CheckRequirements ();
	}
		
	/// <summary>
	/// Returns false and logs when either input entry is missing or unconnected; the temp fields
	/// then keep their previous values and callers skip them.
	/// </summary>
	private bool SetupValues ()
	{
		FloatInHook a = (FloatInHook) inputs["a"];
		FloatInHook b = (FloatInHook) inputs["b"];
		
		if (a != null && b != null && a.GetHook() != null && b.GetHook() != null)
		{
			tempLHS = a.GetValue ();
			tempRHS = b.GetValue ();
			return true;
		}
		Debug.LogError (INPUT_VALUE_ERROR);
		return false;
	}
	
	
	public float GetAddResult(NodeHookBase hook)
	{
		if(SetupValues ())
		{
			return tempLHS + tempRHS;
		}

		return float.NaN;
	}
	
	public float GetSubstractResult(NodeHookBase hook)
	{
		if(SetupValues ())
		{
			return tempLHS - tempRHS;
		}
		
		return float.NaN;
	}
	
	public float GetMultiplyResult(NodeHookBase hook)
	{
		if(SetupValues ())
		{
			return tempLHS * tempRHS;
		}
		
		return float.NaN;
	}
	
	public float GetDivideResult(NodeHookBase hook)
	{
		if(SetupValues ())
		{
			// Checked explicitly because float division by zero yields infinity or NaN without any
			// log.
			if(tempRHS == 0)
			{
				Debug.LogError (DIVISION_BY_ZERO_ERROR);
				return float.NaN;
			}
			return tempLHS / tempRHS;
		}
		
		return float.NaN;
	}
}
