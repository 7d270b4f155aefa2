using UnityEngine;

/// <summary>
/// Fires once when the component starts.
/// </summary>
public abstract class OnStartTriggerImpl : FireTriggerBase
{
    protected OnStartTriggerImpl()
    {
    }

    //---------------------------------------------------------------------
    // NonPublic Members

    private void Start()
    {
        Fire();
    }
}
