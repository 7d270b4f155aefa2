/*
 * Blends a Vector4 from start to end over a duration after each "react" trigger. React snapshots
 * the inputs and the start time. Update then recomputes the fraction from elapsed time every frame
 * and pushes the interpolated value to "result".
 */
using UnityEngine;
using Newtonsoft.Json;

public class Vector4LerpNode : BehaviorNode, iReactorNode
{

    private float fraction;
    private float duration;
    private float startTime;
    /// <summary>
    /// Set once the inputs are first read successfully and never cleared, so a later react with
    /// missing inputs restarts timing with the earlier values.
    /// </summary>
    private bool inputsSetup = false;

    private Vector4 start = Vector4.zero;
    private Vector4 end = Vector4.zero;
    private Vector4 result = Vector4.zero;


    protected override void SetupHooks()
    {
        base.SetupHooks();
        // Removes the "object" input after the base setup.
        inputs.Remove("object");
        inputs.Add("react", new ReactorHook(this, React));
        inputs.Add("start", new Vector4InHook(this));
        inputs.Add("end", new Vector4InHook(this));
        inputs.Add("duration", new FloatInHook(this));
        outputs.Add("result", new Vector4OutHook(this));
    }

    public override void CheckRequirements()
    {
        inputs["react"].hookState = HookState.Required;
        inputs["start"].hookState = HookState.Required;
        inputs["end"].hookState = HookState.Required;
        inputs["duration"].hookState = HookState.Required;
        outputs["result"].hookState = HookState.Required;
        base.CheckRequirements();
    }

    private void SetupInputs()
    {
        if ((inputs["start"].GetHook() != null) &&
            (inputs["end"].GetHook() != null) &&
            (inputs["duration"].GetHook() != null))
        {
            start = (inputs["start"] as Vector4InHook).GetValue();
            end = (inputs["end"] as Vector4InHook).GetValue();
            duration = (inputs["duration"] as FloatInHook).GetValue();

            // A negative duration is clamped to 0, which Update treats as an immediate jump to
            // end.
            if(duration < 0)
			{
                Debug.LogWarning("Duration can not be negtive, it will be set to 0");
                duration = 0;
			}

            inputsSetup = true;
        }
        else Debug.LogError("All of three inputs should be set correctly!");
    }

    public void React(NodeHookBase trigger, NodeHookBase hook)
    {
        // The inputs are read only here, so changes to start, end or duration during a blend take
        // effect on the next react.
        SetupInputs();
        fraction = 0;
        startTime = Time.time;
    }

    public override void Update()
    {
        base.Update();

        // Once the blend has finished and the result reaches "end", updates stop pushing values
        // until the next react.
        if (inputsSetup && (result != end || fraction < 1))
        {

            if (duration == 0)
            {
                fraction = 1;
            }
            else
            {
                // Elapsed time over duration: 1.5 s into a 3 s blend gives 0.5. The fraction can
                // exceed 1, but Vector4.Lerp clamps it, so the result holds at end.
                fraction = (Time.time - startTime) / duration;  
            }

            result = Vector4.Lerp(start, end, fraction);

            if (outputs["result"].GetHook() != null)
            {
                (outputs["result"] as Vector4OutHook).SetValue(result);
            }
        }
    }
}
