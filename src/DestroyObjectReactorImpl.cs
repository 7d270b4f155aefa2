using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// DestroyObjectReactorImpl is a concrete implementation of reactor base with the funcationality of
/// Destroy Object Reactor Behavior
/// </summary>
public abstract class DestroyObjectReactorImpl : FireReactorBase {
    public List<GameObject> objectsToDestroy = new List<GameObject>();

	public override void Fire ()
    {
        // Destroy takes effect at the end of the frame, and the list keeps its entries.
        foreach (GameObject g in objectsToDestroy){
            Destroy(g);
        }
    }
}
