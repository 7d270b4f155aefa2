using UnityEngine;

/// <summary>
/// Fires from a method named OnStart.
/// </summary>
public abstract class OnStartTriggerImpl : FireTriggerBase
{
    protected OnStartTriggerImpl()
    {
    }

    //---------------------------------------------------------------------
    // NonPublic Members

    private void OnStart()
    {
        Fire();
    }
}
