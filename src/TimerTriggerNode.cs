/*
 * Counts elapsed frame time and fires "trigger" once, when the count first passes fireTime. A
 * signal on the "reset" input sets the count back to zero, which allows the trigger to fire again.
 * Activation also resets the count when resetOnTrackingLoss is set.
 */
using UnityEngine;
using Newtonsoft.Json;
using Targets;

public class TimerTriggerNode : BehaviorNode, iTriggerNode
{
    public bool resetOnTrackingLoss;

    public float fireTime;
    /// <summary>
    /// Excluded from JSON, so the elapsed count is not saved and always starts at 0.
    /// </summary>
    [JsonIgnore]
    float time;

	public TimerTriggerNode()
	{
	}

	protected override void SetupHooks()
	{
		base.SetupHooks();

        inputs.Add("reset", new ReactorHook(this, React));
		outputs.Add("trigger", new TriggerHook(this));
	}

    public void React(NodeHookBase trigger, NodeHookBase hook)
    {
        ResetTimer();
    }

    void ResetTimer()
    {
        time = 0;
        Debug.Log("Timer Reset");
    }

    protected override void Activate()
    {
        if (resetOnTrackingLoss)
        {
            ResetTimer();
        }
    }

    public override void Update()
    {
        base.Update();

        float oldTime = this.time;

        time += Time.deltaTime;

        // Fires only on the frame that crosses fireTime. With fireTime 2, a frame going from 1.98
        // to 2.01 fires, and the next frame, starting at 2.01, does not. With fireTime 0, the
        // trigger fires on the first update. A negative fireTime never fires.
        if (oldTime <= this.fireTime && this.time > this.fireTime)
        {
            (outputs["trigger"] as TriggerHook).Fire();
        }
    }
}
