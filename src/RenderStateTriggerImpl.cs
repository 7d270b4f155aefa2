/*
 * Watches render.enabled on each update. A change to enabled fires the trigger, and a change to
 * disabled fires reactorsOnDisable. preState holds the last seen value and is reset at activation,
 * so the state present then doesn't fire.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class RenderStateTriggerImpl : FireTriggerBase
{
    public Renderer render;
    public List<FireReactorBase> reactorsOnDisable = new List<FireReactorBase>();

    private bool preState;

    protected RenderStateTriggerImpl()
    {
    }

    //---------------------------------------------------------------------
    // Behavior Interface

    private void Awake()
    {
        Register();
    }
    
    protected override void ActivateBehavior()
    {
        base.ActivateBehavior();

        preState = render.enabled;
    }

    public override void UpdateBehavior()
    {
        base.UpdateBehavior();

        if (preState != render.enabled)
        { 
            // Updated before the exclusive check, so a skipped disable is not retried on the next
            // frame.
            preState = render.enabled;
            if (render.enabled)
            {
                Fire();
            }
            else
            {
                // Only fire if we are the currently active trigger and exclusive is enabled.
                if (exclusive && !SetExclusiveTrigger())
                {
                    return;
                }

                foreach (FireReactorBase reactor in reactorsOnDisable)
                {
                    reactor.Fire();
                }
            }
        }
    }
}
