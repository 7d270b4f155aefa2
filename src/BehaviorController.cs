/*
 * Holds the scene-wide list of registered behaviors and drives them. Every frame it calls
 * UpdateBehavior and LateUpdateBehavior on each live one, it pushes its own alive flag to all of
 * them, and it resets those under a given object. Behaviors reach it through static methods that
 * work on the single instance stored in Awake, so a later Awake replaces that instance. It also
 * keeps one exclusive trigger slot, which a trigger claims with SetExclusiveTrigger and gives back
 * with ReleaseExclusiveTrigger.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BehaviorController : MonoBehaviour
{
	static BehaviorController instance;

	List<BehaviorBase> behaviors = new List<BehaviorBase> ();
	bool alive = true;
	TriggerBase exclusiveTrigger;
	
	public static bool Alive
	{
		get
		{
            // With no instance yet, behaviors see the controller as not alive.
            if (instance == null)
            {
                return false;
            }
			return instance.alive;
		}
		set
		{
			instance.SetAlive(value);
		}
	}

	void SetAlive (bool value)
	{
		// Only a real change propagates; each registered behavior then gets the same Alive value,
		// which runs its activate or deactivate hook.
		if(alive != value)
		{
            alive = value;

            if (alive)
            {
                foreach(BehaviorBase behavior in behaviors)
                {
                    behavior.Alive = true;
                }
            }
            else
            {
                foreach (BehaviorBase behavior in behaviors)
                {
                    behavior.Alive = false;
                }
            }
        }
	}

    void Awake()
    {
        instance = this;
    }

	void Update ()
	{
		if (!alive)
			return;

        // Iterates a copy so behaviors may register or unregister during their own update without
        // breaking the enumeration.
        List<BehaviorBase> temp = new List<BehaviorBase>(behaviors);
        // Update all behaviors
		foreach (BehaviorBase behavior in temp)
		{
			if(behavior.Alive)
			{
				behavior.UpdateBehavior();
			}
		}
	}
	
	void LateUpdate ()
	{
		if(!alive)
			return;

        List<BehaviorBase> temp = new List<BehaviorBase>(behaviors);

        // Update all behaviors.
        foreach (BehaviorBase behavior in temp)
		{
			if(behavior.Alive)
			{
				behavior.LateUpdateBehavior();
			}
		}
	}

	void ResetAll ()
	{
		// Reset all behaviors.
		foreach (BehaviorBase behavior in behaviors)
		{
			behavior.ResetBehavior();
		}
	}

	public static void ResetChildren (GameObject obj)
	{
        if (obj == null)
        {
            Debug.LogWarning("BehaviorController: ResetChildren: Was told to reset a null gameObject.");
            return;
        }

        if (obj.transform == null)
        {
            Debug.LogWarning("BehaviorController: ResetChildren: Was told to reset a gameObject with a null transform.");
            return;
        }

        foreach (BehaviorBase behavior in instance.behaviors)
        {
            if (behavior != null)
            {
                if (behavior.transform != null)
                {
                    // IsChildOf is also true for obj itself, so behaviors on obj are reset along
                    // with those below it.
                    if (behavior.transform.IsChildOf(obj.transform))
                    {
                        behavior.ResetBehavior();
                    }
                }
                else
                {
                    Debug.LogWarning("BehaviorController: ResetChildren: One of the behaviors within this instance has a null transform.");
                }
            }
            else
            {
                Debug.LogWarning("BehaviorController: ResetChildren: One of the behaviors within this instance is null.");
            }
        }
	}
	
	public static bool RegisterBehavior (BehaviorBase behavior)
	{
		if (instance != null && !instance.behaviors.Contains (behavior))
		{
			instance.behaviors.Add (behavior);
			
			if(instance.alive)
			{
				// A behavior registered while the controller is paused stays not alive until the
				// controller turns alive again.
				behavior.Alive = true;
			}

			// Every registered object gets one BehaviorHelper; AddComponent runs the helper's
			// Awake at once, and that Awake registers the helper itself through this method.
			if(!behavior.gameObject.GetComponent<BehaviorHelper>())
			{
				behavior.gameObject.AddComponent<BehaviorHelper>();
			}

			return true;
		}
		return false;
	}
	
	public static bool UnregisterBehavior (BehaviorBase behavior)
	{
		if (instance != null && instance.behaviors.Contains (behavior))
		{
			instance.behaviors.Remove (behavior);
			behavior.Alive = false;

			return true;
		}
		return false;
	}

	public static TriggerBase GetExclusiveTrigger()
	{
		if (instance != null)
			return instance.exclusiveTrigger;
		return null;
	}

	public static bool SetExclusiveTrigger(TriggerBase trigger)
	{
		// Only one trigger can hold the slot; a second caller gets false until the holder releases
		// it.
		if (instance.exclusiveTrigger != null)
			return false;
		instance.exclusiveTrigger = trigger;
		return true;
	}

	public static void ReleaseExclusiveTrigger(TriggerBase trigger)
	{
		if (instance.exclusiveTrigger == trigger)
			instance.exclusiveTrigger = null;
		else
			Debug.LogError("BehaviorController: trying to release exclusive trigger from incorrect trigger!");
	}
}
