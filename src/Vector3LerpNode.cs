/*
 * Animates a Vector3 from start to end over a duration, with a public slerp flag choosing
 * spherical interpolation. React reads start, end and duration from their inputs and records the
 * start time. Only when all three were read does it push start to the result output. Each Update
 * then pushes the interpolated vector until it reaches end.
 */
using UnityEngine;
using Newtonsoft.Json;

public class Vector3LerpNode : BehaviorNode, iReactorNode
{  
	private Vector3 start = Vector3.zero;
	private Vector3 end = Vector3.zero;
	private float fraction = 0f;
	private float duration = 0f;
	private float startTime = 0f;
	private bool inputsSetup = false;
	private Vector3 result = Vector3.zero;
	/// <summary>
	/// When true, Update uses Vector3.Slerp, which turns the vector as a direction and blends its
	/// length linearly, instead of a straight-line Lerp.
	/// </summary>
	public bool slerp = false;
	
	//created output hooks will not be respected by the following method
	protected override void SetupHooks ()
	{
		base.SetupHooks ();
		inputs.Remove("object");
		inputs.Add ("react", new ReactorHook (this, React));
		inputs.Add ("start", new Vector3InHook (this, null));
		inputs.Add ("end", new Vector3InHook (this, null));
		inputs.Add ("duration", new FloatInHook (this, null));		
		outputs.Add ("result", new Vector3OutHook (this, null));
	}	
	
	//check requirements will not respect extra created hooks
	public override void CheckRequirements ()
	{
		inputs["react"].hookState = HookState.Required;
		inputs["start"].hookState = HookState.Required;
		inputs["end"].hookState = HookState.Required;
		inputs["duration"].hookState = HookState.Required;
	
		outputs["result"].hookState = HookState.Required;
		
		base.CheckRequirements ();
	}
	
	private void SetupInputs ()
	{
		// Missing inputs leave the previous start, end, duration and inputsSetup untouched.
		if (inputs["start"].GetHook() != null && inputs ["end"].GetHook () != null && inputs ["duration"].GetHook () != null) {
			start = ((Vector3InHook)inputs["start"]).GetValue ();
			end = ((Vector3InHook)inputs["end"]).GetValue ();
			duration = ((FloatInHook)inputs["duration"]).GetValue ();
			// A negative duration is clamped to 0, so Update skips the division and the first
			// Update lands on end.
			if (duration < 0f) {
				Debug.LogWarning ("Duration can not be negtive, it will be set to 0");
				duration = 0;
			}
			
			inputsSetup = true;
		} else {
			Debug.LogError ("All of three inputs should be set correctly!");
		}		
	}
	
	public void React (NodeHookBase trigger, NodeHookBase hook)
	{		
		SetupInputs ();
		startTime = Time.time;
		// On a failed setup result and the output keep their previous values, though startTime has
		// already been reset.
		if (inputsSetup) {
			result = start;
			if (outputs["result"].GetHook () != null) {
				((Vector3OutHook)outputs["result"]).SetValue (result);
			}
		}
	}
	
	public override void Update ()
	{
		base.Update ();
		
		// == on Vector3 is approximate in Unity, so updates stop once result is within a tiny
		// distance of end.
		if (inputsSetup && result != end) {
			if(duration == 0) {
				fraction = 1;
			} else {
				// With duration 4, one second in fraction is 0.25. Both Lerp and Slerp clamp it to
				// 1 afterwards, so result settles on end.
				fraction = (Time.time - startTime) / duration;
			}
			if (slerp) {
				result = Vector3.Slerp (start, end, fraction);
			} else {
				result = Vector3.Lerp (start, end, fraction);
			}
			
			if (outputs["result"].GetHook () != null) {
				((Vector3OutHook)outputs["result"]).SetValue (result);
			}
		}		
	}
}
