/*
 * When fired, calls Reset on the assigned timer trigger.
 */
using UnityEngine;

public abstract class ResetTimerReactorImpl : FireReactorBase {
    
    public TimerTriggerImpl timer;
    public override void Fire()
    {
        timer.Reset();
	}
}
