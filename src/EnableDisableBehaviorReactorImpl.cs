using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// EnableDisableBehaviorReactorImpl is a concrete implementation of reactor base with the funcationality of
/// Enable Disable Behavior Reactor Behavior
/// </summary>
public abstract class EnableDisableBehaviorReactorImpl : FireReactorBase {
    public List<BehaviorBase> enableBehaviors = new List<BehaviorBase>();
    public List<BehaviorBase> disableBehaviors = new List<BehaviorBase>();
	public override void Fire ()
    {
        // Disabling runs after enabling, so a behavior listed in both lists ends up disabled.
        foreach(BehaviorBase b in enableBehaviors)
        {
            b.Alive = true;
        }
        
        foreach(BehaviorBase b in disableBehaviors)
        {
            b.Alive = false;
        }
    }
}
