/*
 * Fires when a CoreTrackableEventHandler's status goes from "Tracking" to "Untracked" between two
 * updates. The handler is looked up at activation with FindObjectOfType, and its status is
 * recorded. Each update compares the stored status with the current one, then stores the current
 * one, so a single loss fires once.
 */
using UnityEngine;

public abstract class OnTrackingLostTriggerImpl : FireTriggerBase
{
    CoreTrackableEventHandler coreTrackableEventHandler;
    private string previousStatus;

    protected OnTrackingLostTriggerImpl()
    {
    }

    //---------------------------------------------------------------------
    // Behavior Interface

    protected override void ActivateBehavior()
    {
        base.ActivateBehavior();

        // Save the current status
        coreTrackableEventHandler = FindObjectOfType<CoreTrackableEventHandler>();
        
        // With no handler in the scene, the update condition is never true and the trigger cannot
        // fire.
        if (coreTrackableEventHandler != null)
        {
            previousStatus = coreTrackableEventHandler.GetTrackingStatus();
        }
    }

    public override void UpdateBehavior()
    {
        base.UpdateBehavior();

        if (previousStatus == "Tracking" && coreTrackableEventHandler != null && coreTrackableEventHandler.GetTrackingStatus() == "Untracked")
        {
            BehaviorBase.LogWarning("Tracking Lost!!!!!!!!", null);

            Fire();
        }

        // Don't forget to update the status.
        if (coreTrackableEventHandler != null)
        {
            previousStatus = coreTrackableEventHandler.GetTrackingStatus();
        }
    }
}
