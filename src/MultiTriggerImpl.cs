/*
 * Acts as a reactor that waits until every trigger in the inherited triggers list has fired, then
 * fires each reactor in fires. Instance IDs of triggers that have fired are collected in fired and
 * cleared on completion. A repeat from the same trigger before completion is ignored. When
 * noRepeats is set, a repeat instead resets progress and fires the failed reactors.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class MultiTriggerImpl : FireReactorBase
{
    private List<int> fired;
    public List<FireReactorBase> fires;
    public bool noRepeats;
    public List<FireReactorBase> failed;

    protected MultiTriggerImpl() : base()
    {
        fired = new List<int>();
        fires = new List<FireReactorBase>();
        failed = new List<FireReactorBase>();
    }

    //---------------------------------------------------------------------

    public override void Fire(FireTriggerBase trigger)
    {
        int instance = trigger.GetInstanceID();
        
        if (!fired.Contains(instance))
        {
            // This trigger is not in the list.  Add it.
            fired.Add(instance);

            // Example: with triggers A, B and C, firing A, B, C fires the fires list; with
            // noRepeats, A, B, A fires failed and the sequence starts over.
            if (fired.Count == triggers.Count)
            {
                // All triggers have fired, clear the list
                fired.Clear();

                foreach (FireReactorBase reactor in fires)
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
        }
        else if (noRepeats)
        {
            fired.Clear();

            foreach (FireReactorBase reactor in failed)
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
    }
}
