using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This reactor can list a collection of FireReactors and have each activate
/// at their own time. When Fire is called on this reactor, it begins counting
/// seconds and fires reactors as it passes their listed times. There is no
/// mechanism to reset this reactor, so TimedDelayReactors are not reactivatable when
/// behaviors are reset.
/// </summary>
public abstract class TimedDelayReactorImpl : FireReactorBase
{
    private float time;
    
    private bool started;
    
    public List<FireReactorBase> fires = new List<FireReactorBase>();

    public List<float> times = new List<float>();
    
    /// <summary>
    /// Each Fire restarts the clock from zero, so reactors already fired fire again on their next
    /// crossing.
    /// </summary>
    public override void Fire()
    {
        time = 0f;
        started = true;
    }
    
    public override void UpdateBehavior()
    {
        if(started)
        {
            float oldTime = time;

            time += Time.deltaTime;

            for(int i=0 ; i<times.Count ; i++)
            {
                // A reactor fires in the single frame where the clock passes its time, so each one
                // fires at most once per run. times and fires are matched by index, and fires must
                // have at least as many entries as times.
                if(oldTime <= times[i] && time > times[i] && fires[i] != null)
                {
                    fires[i].Fire();
                }
            }
        }
    }
    
    /// <summary>
    /// Stops the clock only; time is not cleared until the next Fire.
    /// </summary>
    public void Reset()
    {
        started = false;
    }
}
