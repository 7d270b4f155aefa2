/*
 * Computes the angle between two vectors. The two vector inputs push values into cached fields
 * through their setters, and the angle output reads those cached fields on demand. Both inputs
 * must be connected, or the output returns NaN.
 */
using System.Collections.Generic;
using UnityEngine;

public class GetAngleNode : BehaviorNode, iReactorNode
{
	private const string errorString = "Input Vector(s) not set properly!";
	private const string VECTOR_FROM_NAME = "vector31";
	private const string VECTOR_TO_NAME = "vector32";
	
	private Vector3 vec3From = new Vector3 ();
	private Vector3 vec3To = new Vector3 ();
	
	public GetAngleNode ()
	{}

	protected override void SetupHooks() 
	{
		base.SetupHooks();

		inputs.Remove("object");
		inputs.Add(VECTOR_FROM_NAME, new Vector3InHook(this, SetVector3From));
		inputs.Add(VECTOR_TO_NAME, new Vector3InHook(this, SetVector3To));
		outputs.Add("angle", new FloatOutHook(this, GetAngle));
	}
	
	public override void CheckRequirements() 
	{
		inputs[VECTOR_FROM_NAME].hookState = HookState.Required;
		inputs[VECTOR_TO_NAME].hookState = HookState.Required;
		
		outputs["angle"].hookState = HookState.Required;
		
		base.CheckRequirements();
	}
	
	/// <summary>
	/// When the input is unconnected, the pushed value is ignored and the last cached vector stays
	/// in place.
	/// </summary>
	private void SetVector3From(Vector3 vec3, NodeHookBase hook){
		if (inputs[VECTOR_FROM_NAME].GetHook() == null)
		{
			Debug.LogError (errorString);
		}
		
		else
		{
			this.vec3From = vec3;
		}
	}
	
	private void SetVector3To(Vector3 vec3, NodeHookBase hook){
		if (inputs[VECTOR_TO_NAME].GetHook() == null)
		{
			Debug.LogError (errorString);
		}
		
		else
		{
			this.vec3To = vec3;
		}
	}
	
	private float GetAngle(NodeHookBase hook)
	{
		if (inputs[VECTOR_FROM_NAME].GetHook() != null && inputs[VECTOR_TO_NAME].GetHook() != null)
		{
			// Vector3.Angle gives unsigned degrees from 0 to 180; e.g. (1,0,0) to (0,1,0) gives
			// 90.
			float angle = Vector3.Angle(vec3From, vec3To);
			return angle;
		}
		
		Debug.LogError (errorString);
		return float.NaN;
	}
}
