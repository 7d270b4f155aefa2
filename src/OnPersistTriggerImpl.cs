/*
 * Maps the base class's persist hooks to reactors: BeginPersist fires the trigger normally, and
 * EndPersist fires each reactor in endReactors directly.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class OnPersistTriggerImpl : FireTriggerBase
{
    public List<FireReactorBase> endReactors = new List<FireReactorBase>();
    
    protected OnPersistTriggerImpl()
    {
    }

    //---------------------------------------------------------------------
    // NonPublic Members

    protected override void BeginPersist()
    {
        Fire();
    }

    protected override void EndPersist()
    {
        foreach(FireReactorBase reactor in endReactors)
        {
            reactor.Fire();
        }
    }
}
