/*
 * When fired, calls Reset on every listed super timer trigger, in list order.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class ResetSuperTimerReactorImpl : FireReactorBase {
    public List<SuperTimerTriggerImpl> SuperTimers;
    public override void Fire()
    {
        foreach (SuperTimerTriggerImpl reactor in SuperTimers)
        {
            reactor.Reset();
        }
	}
}
