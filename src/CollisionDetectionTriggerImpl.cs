/*
 * Fires the trigger when another object touches or leaves this object's collider, using the one
 * Unity physics message chosen in collisionDetectionMethod. Each message handler passes the other
 * GameObject to CheckCountdown. That method either runs the name-prefix check at once or, when
 * timer is nonzero, records the entry time in entryTimes. UpdateBehavior then polls that
 * dictionary through CheckTimes, runs the prefix check for each object whose wait has run out, and
 * removes it so one entry is checked only once.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public abstract class CollisionDetectionTriggerImpl : FireTriggerBase
{
    [HideInInspector]
    public CollisionType collisionDetectionMethod;

    [HideInInspector]
    public float magnitude;

    [HideInInspector]
    public float timer;
	
    [HideInInspector]
    public string prefixSearch;

    /// <summary>
    /// Keyed by the colliding GameObject, holding its UTC entry time; an object already present
    /// keeps its first time, so repeated contacts don't restart its countdown.
    /// </summary>
    private Dictionary<GameObject, DateTime> entryTimes = new Dictionary<GameObject, DateTime>();

    public enum CollisionType
    {
        OnCollisionEnter,
        OnCollisionExit,
        OnTriggerEnter,
        OnTriggerExit,
    };

    protected CollisionDetectionTriggerImpl()
    {
    }

    //---------------------------------------------------------------------
    // Behavior Interface
    
    protected override void ActivateBehavior()
    {
        CheckCollider();
    }

    public override void UpdateBehavior()
    {
        CheckTimes();
    }
    
    //---------------------------------------------------------------------
    // Collision Detection
    
    private void CheckTimes()
    {
        if (entryTimes.Count > 0 && timer > 0.0f)
        {
            // Iterates over a copy because RemoveFromTimeList deletes entries inside the loop, and
            // changing a Dictionary while enumerating it throws.
            var entryCopy = new Dictionary<GameObject, DateTime>(entryTimes);

            foreach (var intTime in entryCopy)
            {
                var diff = DateTime.UtcNow.Subtract(intTime.Value);
                
                // Example: with timer 2, an entry 2.1 seconds old passes; the prefix check runs
                // and the entry is removed, so a later frame cannot handle it again.
                if ((float)diff.TotalSeconds >= timer)
                {
                    CheckPrefixFire(intTime.Key.name);

                    BehaviorBase.Log(
                        GetType() + " [ " + GetInstanceID() 
                        + " ] - Times Up for: " + intTime.Key.name);

                    RemoveFromTimeList(intTime.Key);
                }
            }
        }
    }
    
    private void CheckPrefixFire(string objectName)
    {
        if (!string.IsNullOrEmpty(prefixSearch))
        {
            if (objectName.StartsWith(prefixSearch))
            {
                BehaviorBase.Log(
                    GetType() + " [ " + GetInstanceID() 
                    + " ] - Prefix Match - Prefix: " + prefixSearch + " Item Name: " + objectName);

                Fire();
            }
        }
        else
        {
            Fire();
        }
    }

    private void AddToTimeList(GameObject collisionObject)
    {
        if (!entryTimes.ContainsKey(collisionObject))
        {
            entryTimes.Add(collisionObject, DateTime.UtcNow);
        }
    }

    private void RemoveFromTimeList(GameObject collisionObject)
    {
        if (entryTimes.ContainsKey(collisionObject))
        {
            entryTimes.Remove(collisionObject);
        }
        else
        {
            Debug.LogError(
                GetType() + " [ " + GetInstanceID() 
                + " ] - Not found in Dictionary: " + collisionObject.name);
        }
    }

    private void CheckCollider()
    {
        // Only logs a message; activation goes on even when the Collider is missing.
        if (!gameObject.GetComponent<Collider>())
        {
            BehaviorBase.Log(
                GetType() + " [ " + GetInstanceID() 
                + " ] - Require's a Collider Component");
        }
    }

    private void CheckCountdown(GameObject collidingObject)
    {
        // Mathf.Abs sends any nonzero timer to the countdown list; only exactly zero checks the
        // prefix right away.
        if (Mathf.Abs(timer) > 0.0f)
        {
            AddToTimeList(collidingObject);
        }
        else
        {
            CheckPrefixFire(collidingObject.name);
        }
    }

    private void OnCollisionEnter(Collision collidingObject)
    {
        if (collisionDetectionMethod == CollisionType.OnCollisionEnter)
        {
            // Example: with magnitude 3, a contact at relative speed 2.5 is ignored.
            if (collidingObject.relativeVelocity.magnitude >= magnitude)
            {
                CheckCountdown(collidingObject.gameObject);
            }
        }
    }

    private void OnCollisionExit(Collision collidingObject)
    {
        if (collisionDetectionMethod == CollisionType.OnCollisionExit)
        {
            if (collidingObject.relativeVelocity.magnitude >= magnitude)
            {
                CheckCountdown(collidingObject.gameObject);
            }
        }
    }

    private void OnTriggerEnter(Collider collidingObject)
    {
        if (collisionDetectionMethod == CollisionType.OnTriggerEnter)
        {
            CheckCountdown(collidingObject.gameObject);
        }
    }

    private void OnTriggerExit(Collider collidingObject)
    {
        if (collisionDetectionMethod == CollisionType.OnTriggerExit)
        {
            CheckCountdown(collidingObject.gameObject);
        }
    }
}
