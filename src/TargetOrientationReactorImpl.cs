using System.Collections;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Target orientation reactor impl. Processes a collection of FireReactors
/// asynchronously based on the target's being vertical or horizontal to
/// the ground. Separate lists of FireReactors are processed depending on
/// the current state of the target. Target's are presumed to be vertical
/// until they cross the defined threshold to be horizontal.
/// </summary>

public abstract class TargetOrientationReactorImpl : FireReactorBase
{
    /// <summary>
    /// Fired when the target faces along gravity; every other orientation fires the list called
    /// other.
    /// </summary>
    public List<FireReactorBase> vertical = new List<FireReactorBase>();
    public List<FireReactorBase> other = new List<FireReactorBase>();
    
    private Vector3 Gravity {
        get {
            // The gyro's z is negated before use, which flips the gravity reading into the frame
            // the camera transform expects.
            return new Vector3(Input.gyro.gravity.x, Input.gyro.gravity.y, -1.0f*Input.gyro.gravity.z);
        }
    }
    
    /// <summary>
    /// Awake this instance.
    /// </summary>
    private void Awake()
    {
        Input.gyro.enabled = true;
    }
    
    /// <summary>
    /// Sets FireReactors to fire after one frame's delay.
    /// </summary>
    public override void Fire()
    {
        // The check runs as a coroutine so the gyro can be switched on and given a frame to
        // produce a reading before it is sampled.
        StartCoroutine("CheckVerticality");
    }
    
    private IEnumerator CheckVerticality()
    {
        while(!Input.gyro.enabled)
        {
            Input.gyro.enabled = true;
            yield return null;
        }
        
        // This extra frame is skipped by nothing: even with the gyro already on, the check waits
        // one frame before sampling.
        yield return null;

        List<FireReactorBase> fireUs;
        if (IsTargetVertical() == true)
        {
            fireUs = vertical;
        }
        else
        {
            fireUs = other;
        }
        
        foreach (FireReactorBase reactor in fireUs)
        {
            if (reactor != null)
            {
               reactor.Fire();
            }
            else
            {
                Debug.LogError("Reactor not specified in trigger.");
            }
        }
    }
    
    /// <summary>
    /// Determines whether the target is vertical.
    /// </summary>
    /// <returns><c>true</c> if this instance is target vertical; otherwise, <c>false</c>.</returns>
    private bool IsTargetVertical()
    {
        // Gravity is reversed and moved from camera space to world space so it can be compared
        // with the target's forward axis.
        Vector3 gravity = Camera.main.transform.TransformDirection(Gravity * -1);
        Vector3 forward = transform.rotation * Vector3.forward;
        
        float dot = Vector3.Dot(gravity, forward);
        // Both vectors are unit length, so a dot above 0.5 means the angle between them is under
        // 60 degrees.
        return dot > 0.5f ? true : false;
    }
}
