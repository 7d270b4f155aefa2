/*
 * Fires the trigger from DoOnDestroy, the destroy hook overridden from the base class.
 */
using UnityEngine;

public abstract class OnDestroyTriggerImpl : FireTriggerBase
{
    protected OnDestroyTriggerImpl()
    {
    }

    //---------------------------------------------------------------------
    // Behavior Interface

    protected override void DoOnDestroy()
    {
        Fire();
    }
}
