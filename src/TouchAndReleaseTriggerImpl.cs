/*
 * Fires when a finger goes down on triggerObject, and fires releaseReactors when it comes up after
 * at least minHoldTime. Awake registers the behavior, adds a ScreenRaycaster if one is missing,
 * and adds finger-down and finger-up detectors. touchActive links a press to its release.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class TouchAndReleaseTriggerImpl : FireTriggerBase
{
    public List<FireReactorBase> releaseReactors = new List<FireReactorBase>();

    public float minHoldTime;
    public GameObject triggerObject;

    private bool touchActive;

    protected TouchAndReleaseTriggerImpl()
    {
    }

    void Awake()
    {
        Register();

        // Initializing screen raycaaster
        ScreenRaycaster raycaster = GetComponent<ScreenRaycaster>();

        if (raycaster == null)
        {
            raycaster = gameObject.AddComponent<ScreenRaycaster>();
            SetRaycasterCamera();
        }

        // Initializing finger down gesture
        gameObject.AddComponent<FingerDownDetector>();

        // Initializing finger up gesture
        gameObject.AddComponent<FingerUpDetector>();
    }

    private void OnFingerDown(FingerDownEvent e)
    {
        if (Alive == false)
        {
            return;
        }

        // Check target of trigger
        if (e.Selection == triggerObject)
        {
            touchActive = true;

            Fire();
        }
    }

    private void OnFingerUp(FingerUpEvent e)
    {
        if (Alive == false)
        {
            return;
        }

        // Check target of trigger
        if (e.Selection == triggerObject || touchActive)
        {
            // touchActive lets a release count after the finger has slid off the object. It is
            // cleared even when the hold was too short: for example, 0.3 seconds held against a
            // minHoldTime of 0.5 fires nothing.
            touchActive = false;

            if (e.TimeHeldDown >= minHoldTime)
            {
                foreach(FireReactorBase reactor in releaseReactors)
                {
                    reactor.Fire();
                }
            }
        }
    }
}
