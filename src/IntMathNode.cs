/*
 * Integer counterpart of the float relay: inputs a and b feed four outputs, each computed on
 * demand by pulling fresh values through SetupValues. Failures return ERROR_CODE instead of NaN.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;

public class IntMathNode : BehaviorNode, iRelayNode
{
	[JsonIgnore]
	private const string INPUT_VALUE_ERROR = "Need both input values!";
	
	[JsonIgnore]
	private const string DIVISION_BY_ZERO_ERROR = "Second Value can not be 0!";
	
	[JsonIgnore]
	public const int ERROR_CODE = int.MaxValue;
	
	[JsonIgnore]
	private int lhsValue1;
	
	[JsonIgnore]
	private int lhsValue2;
	
	public IntMathNode ()
	{}
	
	/// <summary>
	/// Unlike the float relay, no base input is removed here.
	/// </summary>
	protected override void SetupHooks() 
	{
		base.SetupHooks ();
		
		inputs.Add("a", new IntInHook(this));
		inputs.Add("b", new IntInHook(this));
		outputs.Add("+", new IntOutHook(this, GetAddResult));
		outputs.Add("-", new IntOutHook(this, GetSubstractResult));
		outputs.Add("*", new IntOutHook(this, GetMultiplyResult));
		outputs.Add("/", new IntOutHook(this, GetDivideResult));
	}

	public override void CheckRequirements() 
	{
		inputs["a"].hookState = HookState.Required;
		inputs["b"].hookState = HookState.Required;

		foreach(NodeHookBase conHook in outputs.Values) 
		{	
			if (conHook != null) {

				conHook.hookState = HookState.Required;
			}
		}		
		
		// If any output is connected, the other outputs drop to Enabled; with two or more
		// connected, all end up Enabled.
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
		
	private bool SetupValues ()
	{
		IntInHook a = (IntInHook) inputs["a"];
		IntInHook b = (IntInHook) inputs["b"];
		
		// Both hook entries and their connections must exist before either value is read.
		if (a != null && b != null && a.GetHook() != null && b.GetHook() != null)
		{
			lhsValue1 = ((IntInHook)inputs["a"]).GetValue ();
			lhsValue2 = ((IntInHook)inputs["b"]).GetValue ();
			return true;
		}
		Debug.LogError (INPUT_VALUE_ERROR);
		return false;
	}
	
	
	public int GetAddResult(NodeHookBase hook)
	{
		if(SetupValues ())
		{
			return lhsValue1 + lhsValue2;
		}

		return ERROR_CODE;
	}
	
	public int GetSubstractResult(NodeHookBase hook)
	{
		if(SetupValues ())
		{
			return lhsValue1 - lhsValue2;
		}
		
		return ERROR_CODE;
	}
	
	public int GetMultiplyResult(NodeHookBase hook)
	{
		if(SetupValues ())
		{
			return lhsValue1 * lhsValue2;
		}
		
		return ERROR_CODE;
	}
	
	public int GetDivideResult(NodeHookBase hook)
	{
		if(SetupValues ())
		{
			if(lhsValue2 == 0)
			{
				Debug.LogError (DIVISION_BY_ZERO_ERROR);
				return ERROR_CODE;
			}
			// Integer division truncates toward zero: 7 / 2 gives 3 and -7 / 2 gives -3.
			return lhsValue1 / lhsValue2;
		}
		
		return ERROR_CODE;
	}
}
