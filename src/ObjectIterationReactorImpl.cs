/*
 * Each fire turns on the next object in objectsIterated and turns off the previous one, or the
 * reverse when Disable is set. Iteration starts at startIndex on activation. Past the end it wraps
 * to 0 if repeat is set; otherwise later fires do nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class ObjectIterationReactorImpl : FireReactorBase {
    
    public bool repeat = false;
    public bool Disable = false;
    public int startIndex = 0;
    public List<GameObject> objectsIterated = new List<GameObject>();
    int index;

    private GameObject  preObject = null;
    
    protected override void ActivateBehavior()
    {
        base.ActivateBehavior();
        index = startIndex;
    }

    public override void Fire()
    {
        if (objectsIterated.Count != 0)
        {
            if (index >=  objectsIterated.Count)
            {
                if (repeat)
                {
                    index = 0;
                }
                else
                {
                    return;
                }
                
            }

            // Example: with three objects and Disable false, fires turn on 0, then 1 while turning
            // off 0, then 2 while turning off 1.
            objectsIterated [index].SetActive(!Disable);
            if(preObject != null)
                preObject.SetActive(Disable);
            
            preObject = objectsIterated [index];
            
            index++;

        }
        else
        {
            Debug.LogError(GetType().ToString() + " [ " + GetInstanceID().ToString() + " ] There is no objects!");
        }
    }
}
