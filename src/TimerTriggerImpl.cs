/*
 * Fires fires[i] on the frame the accumulated time first passes times[i], pairing the two lists by
 * index. Activation registers this trigger with each reactor and resets the clock only when
 * resetOnTrackingLoss is set. Reset sets the clock back to zero so every time can fire again.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class TimerTriggerImpl : FireTriggerBase
{
    private float time;
    public bool resetOnTrackingLoss;

    public List<float> times = new List<float>();

    protected TimerTriggerImpl()
    {
    }

    protected override void ActivateBehavior()
    {
        base.ActivateBehavior();

        if (resetOnTrackingLoss) { time = 0; }

        foreach (FireReactorBase fireBase in fires)
        {
            if (fireBase != null) { fireBase.RegisterTrigger(this); }
        }
    }

    public override void UpdateBehavior()
    {
        float preTime = time;
        time += Time.deltaTime;

        for (int i = 0; i < times.Count; i++)
        {
            if (preTime <= times[i] && time > times[i] && fires[i] != null)
            {
                fires[i].Fire();
            }
        }
    }

    public void Reset()
    {
        time = 0;
    }
}
