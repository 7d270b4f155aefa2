/*
 * Fires when the device orientation is one of orientations. Awake registers OrientationChanged as
 * a callback with DeviceOrientationWatcher, and DoOnDestroy unregisters it. It is also called
 * directly with the current orientation in Awake, on activation and on enable, so a matching
 * orientation fires without waiting for a change. Calls made while Alive is false do nothing.
 */
using UnityEngine;
using System.Collections.Generic;
using Utilities;

public abstract class OrientationChangeTriggerImpl : FireTriggerBase
{
    public List<DeviceOrientation> orientations = new List<DeviceOrientation>();
    
    protected OrientationChangeTriggerImpl()
    {
    }

    //---------------------------------------------------------------------
    // Behavior Interface

    private void Awake()
    {
        Register();
        DeviceOrientationWatcher.Register(OrientationChanged);

        // Force one tick
        OrientationChanged(DeviceOrientationWatcher.Current);
    }
    
    protected override void ActivateBehavior()
    {
        base.ActivateBehavior();
        
        // Force one tick
        OrientationChanged(DeviceOrientationWatcher.Current);
    }

    private void OnEnable()
    {
        Alive = BehaviorController.Alive;
        OrientationChanged(DeviceOrientationWatcher.Current);
    }
    //---------------------------------------------------------------------
    
    private void OrientationChanged(DeviceOrientation newOrientation)
    {
        if (Alive == false)
        {
            return;
        }

        if (orientations.Contains(newOrientation))
        {
            Fire();
        }
    }

    protected override void DoOnDestroy()
    {
        // Unregistering stops the watcher from calling back into a destroyed instance.
        DeviceOrientationWatcher.Unregister(OrientationChanged);
    }
}
