/*
 * Fires the trigger every time Unity disables this component or its GameObject.
 */
using UnityEngine;

public abstract class OnDisableTriggerImpl : FireTriggerBase
{
    protected OnDisableTriggerImpl()
    {
    }

    //---------------------------------------------------------------------
    // NonPublic Members

    private void OnDisable()
    {
        Fire();
    }
}
