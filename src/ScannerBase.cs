/*
 * Base for scanners that receive a target-adding callback through Init and map AR state changes
 * onto their lifecycle. RegisterARStateChanged hands HandleChangedARState to the given register
 * delegate. That handler turns Active into Activate, Destroying into Destroy, and any other status
 * into Deactivate.
 */
using System;
using Targets;
using UnityEngine;

public abstract class ScannerBase : ConfigurationBase
{
    protected Action<ScannerTargetData> addTarget;

    public void Init(Action<ScannerTargetData> addTarget)
    {
        this.addTarget = addTarget;
    }

    protected void RegisterARStateChanged(ARManager.ARStateChangedRegister register)
    {
        register.Invoke(HandleChangedARState);
    }

    private void HandleChangedARState(ObjectStatus currentState)
    {
        switch (currentState)
        {
            case ObjectStatus.Active:
                Activate();
                break;
            case ObjectStatus.Destroying:
                Destroy();
                break;
            default:
                Deactivate();
                break;
        }
    }
}
