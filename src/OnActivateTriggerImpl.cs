/*
 * Fires each time the behavior is activated, after the base activation logic runs.
 */
using UnityEngine;

public abstract class OnActivateTriggerImpl : FireTriggerBase
{
    protected OnActivateTriggerImpl()
    {
    }

    //---------------------------------------------------------------------
    // Behavior Interface

    protected override void ActivateBehavior()
    {
        base.ActivateBehavior();
        Fire();
    }
}
