using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// EnableDisableObjectReactorImpl is a concrete implementation of reactor base with the funcationality of
/// Enable Disable Object Reactor Behavior
/// </summary>
public abstract class EnableDisableObjectReactorImpl : FireReactorBase {

    public List<GameObject> enableObjects = new List<GameObject>();
    public List<GameObject> disableObjects = new List<GameObject>();
	public override void Fire ()
    {
        // Disabling runs after enabling, so an object listed in both lists ends up inactive.
        foreach(GameObject o in enableObjects)
        {
            o.SetActive(true);
        }
        
        foreach(GameObject o in disableObjects)
        {
            o.SetActive(false);
        }
    }
}
