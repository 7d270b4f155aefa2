using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// EnableDisableCollidersReactorImpl is a concrete implementation of reactor base with the funcationality of
/// Enable Disable Colliders Reactor Behavior
/// </summary>
public abstract class EnableDisableCollidersReactorImpl : FireReactorBase {
    public List<Collider> enableColliders = new List<Collider>();
    public List<Collider> disableColliders = new List<Collider>();
	public override void Fire ()
    {
        // Disabling runs after enabling, so a collider listed in both lists ends up disabled.
        foreach(Collider c in enableColliders)
        {
            c.enabled= true;
        }
        
        foreach(Collider c in disableColliders)
        {
            c.enabled= false;
        }
    }
}
