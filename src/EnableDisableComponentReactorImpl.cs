using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// EnableDisableComponentReactorImpl is a concrete implementation of reactor base with the funcationality of
/// Enable Disable Component Reactor Behavior
/// </summary>
public abstract class EnableDisableComponentReactorImpl : FireReactorBase {
    public List<MonoBehaviour> enableComponents = new List<MonoBehaviour>();
    public List<MonoBehaviour> disableComponents = new List<MonoBehaviour>();
	public override void Fire ()
    {
        // Disabling runs after enabling, so a component listed in both lists ends up disabled.
        foreach(MonoBehaviour b in enableComponents)
        {
            b.enabled = true;
        }
        
        foreach(MonoBehaviour b in disableComponents)
        {
            b.enabled = false;
        }
    }
}
