/*
 * Accumulates frame time and fires each entry's reactors once when the total passes that entry's
 * time. The threshold comes from timeReference when it is set, read every frame, and otherwise
 * from the fixed time field. Activation registers this trigger with every listed reactor and
 * resets the clock only when resetOnTrackingLoss is set. Reset restarts the clock so the
 * thresholds can fire again.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class SuperTimerTriggerImpl : FireTriggerBase
{
    private float time;
    public bool resetOnTrackingLoss;
    
    [System.Serializable]
    public class timeAndFireList
    {
        public float time;
        public FloatLogicBase timeReference;
        public List<FireReactorBase> fires;
    };

    public List<timeAndFireList> TimesAndFireLists;

    protected SuperTimerTriggerImpl()
    {
    }

    protected override void ActivateBehavior()
    {
        base.ActivateBehavior();

        if (resetOnTrackingLoss) { time = 0; }

        foreach (var timeAndFireList in TimesAndFireLists)
        {
            foreach (FireReactorBase fireBase in timeAndFireList.fires)
            {
                if (fireBase != null) { fireBase.RegisterTrigger(this); }
            }
        }
    }
    
    public override void UpdateBehavior()
    {
        float preTime = time;
        time += Time.deltaTime;

        for (int i = 0; i < TimesAndFireLists.Count; i++)
        {
            float tempTimeVar = 0;

            if (TimesAndFireLists[i].timeReference != null)
            {
                tempTimeVar = TimesAndFireLists[i].timeReference.GetFloatValue();
            }
            else
            {
                tempTimeVar = TimesAndFireLists[i].time;
            }

            // Fires on the frame the threshold is crossed: with threshold 2, preTime 1.98 and time
            // 2.01 fire, and the next frame's preTime of 2.01 does not. A threshold of 0 fires on
            // the first frame.
            if (preTime <= tempTimeVar && time > tempTimeVar)
            {
                for (int j = 0; j < TimesAndFireLists[i].fires.Count; j++)
                {
                    if (TimesAndFireLists[i].fires[j] != null)
                    {
                        TimesAndFireLists[i].fires[j].Fire(this);
                    }
                }
            }

        }
    }

    public void Reset()
    {
        time = 0;
    }
}
