/*
 * Fires the trigger every time Unity enables this component, including when it first loads
 * enabled.
 */
using UnityEngine;

public abstract class OnEnableTriggerImpl : FireTriggerBase
{
    protected OnEnableTriggerImpl()
    {
    }

    //---------------------------------------------------------------------
    // NonPublic Members

    private void OnEnable()
    {
        Fire();
    }
}
