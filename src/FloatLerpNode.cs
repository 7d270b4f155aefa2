/*
 * Animates a float from start to end over a duration in seconds. React reads the three inputs and
 * records the start time. Each Update then lerps by elapsed time and pushes the value to the
 * result output, stopping once the result reaches end.
 */
using System.Collections.Generic;
using UnityEngine;

public class FloatLerpNode : BehaviorNode, iReactorNode
{
	private float start;
	private float end;
	private float fraction;
	private float result;
	private float duration;
	private float startTime;
	private bool inputsSetup = false;

	public FloatLerpNode()
	{
		
	}
	
	protected override void SetupHooks() {
		base.SetupHooks();
		
		inputs.Remove("object");
		inputs.Add("react", new ReactorHook(this, React));
		inputs.Add("start", new FloatInHook(this));
		inputs.Add("end", new FloatInHook(this));
		inputs.Add("duration", new FloatInHook(this));
		outputs.Add("result", new FloatOutHook(this));
	}

	public override void CheckRequirements() {

		inputs["react"].hookState = HookState.Required;
		inputs["start"].hookState = HookState.Required;
		inputs["end"].hookState = HookState.Required;
		inputs["duration"].hookState = HookState.Required;
	

		outputs["result"].hookState = HookState.Required;
		
		base.CheckRequirements();
	}

	private void SetupInputs()
	{
		if (inputs["start"].GetHook() != null && inputs["end"].GetHook() != null && inputs["duration"].GetHook() != null)
		{
			start = ((FloatInHook)inputs["start"]).GetValue();
			end = ((FloatInHook)inputs["end"]).GetValue();
			duration = ((FloatInHook)inputs["duration"]).GetValue();

			// Negative durations are clamped so the fraction below is never computed with a
			// negative divisor.
			if (duration < 0)
			{
				Debug.LogWarning ("Duration can not be negtive, it will be set to 0");
				duration = 0;
			}

			inputsSetup = true;
		}
		
		else
		{
			Debug.LogError ("All of three inputs should be set correctly!");
		}
	}

	public void React (NodeHookBase trigger, NodeHookBase hook)
	{
		SetupInputs();
		startTime = Time.time;
		// NaN never equals end, so Update pushes values again until end is reached.
		result = float.NaN;
	}

	public override void Update () 
	{
		base.Update ();

		// Mathf.Lerp clamps fraction to 0..1, so once the duration has elapsed, result equals end
		// exactly and this block stops running; e.g. start 0, end 10 and duration 2 give fraction
		// 0.25 and result 2.5 half a second in.
		if (inputsSetup && result != end)
		{
			// A zero duration jumps straight to end on the first Update after React.
			if (duration == 0)
			{
				fraction = 1;
			}
			else
			{
				fraction = (Time.time - startTime) / duration;
			}

			result = Mathf.Lerp(start, end, fraction);

			if (outputs["result"].GetHook() != null)
			{
				((FloatOutHook)outputs["result"]).SetValue(result);
			}
		}
	}
}
