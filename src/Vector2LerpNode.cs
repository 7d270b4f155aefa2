/*
 * Animates a Vector2 from start to end over a duration. React reads start, end and duration from
 * their inputs, records the start time and pushes start to the result output. Each Update then
 * pushes the interpolated point until the result reaches end. The start, end and duration hooks
 * carry no callback and are only read on React. The result hook has no getter, so its value is
 * always pushed.
 */
using UnityEngine;
using Newtonsoft.Json;

public class Vector2LerpNode : BehaviorNode, iReactorNode
{  
	private Vector2 start = Vector2.zero;
	private Vector2 end = Vector2.zero;
	private float fraction = 0f;
	private float duration = 0f;
	private float startTime = 0f;
	private bool inputsSetup = false;
	private Vector2 result = Vector2.zero;
	
	//created output hooks will not be respected by the following method
	protected override void SetupHooks ()
	{
		base.SetupHooks ();
		// Drops the "object" input so this node is driven only through its react hook.
		inputs.Remove("object");
		inputs.Add ("react", new ReactorHook (this, React));
		inputs.Add ("start", new Vector2InHook (this, null));
		inputs.Add ("end", new Vector2InHook (this, null));
		inputs.Add ("duration", new FloatInHook (this, null));		
		outputs.Add ("result", new Vector2OutHook (this, null));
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
		// If any of the three is unconnected, the fields keep their earlier values and inputsSetup
		// is not changed.
		if (inputs["start"].GetHook() != null && inputs ["end"].GetHook () != null && inputs ["duration"].GetHook () != null) {
			start = ((Vector2InHook)inputs["start"]).GetValue ();
			end = ((Vector2InHook)inputs["end"]).GetValue ();
			duration = ((FloatInHook)inputs["duration"]).GetValue ();
			// A negative duration becomes 0, which makes Update jump straight to end.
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
		// result is reset to start even when SetupInputs failed; start is then still its earlier
		// or zero value.
		result = start;
		if (outputs["result"].GetHook () != null) {
			((Vector2OutHook)outputs["result"]).SetValue (result);
		}
	}
	
	public override void Update ()
	{
		base.Update ();
		
		// Unity's == on vectors is approximate, so updates stop once result is within a tiny
		// distance of end.
		if (inputsSetup && result != end) {
			if(duration == 0) {
				fraction = 1;
			} else {
				// With duration 2, one second after React fraction is 0.5, the midpoint. Lerp
				// clamps fraction to 1 after that, so result lands exactly on end.
				fraction = (Time.time - startTime) / duration;
			}
			result = Vector2.Lerp (start, end, fraction);
				
			if (outputs["result"].GetHook () != null) {
				((Vector2OutHook)outputs["result"]).SetValue (result);
			}
		}		
	}
}
