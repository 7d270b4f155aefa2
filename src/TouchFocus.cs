/*
 * Drives the camera's focus mode from AR tracking and screen taps. TargetManager events keep a
 * list of active targets. While that list is empty, a finished touch or mouse release runs a
 * one-shot autofocus. After about a second, the camera goes back to continuous autofocus.
 * Subscriptions made in Awake are removed in OnDestroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Targets;

public class TouchFocus : MonoBehaviour
{
    bool tracking = false;
    /// <summary>
    /// Null until continuous autofocus is first tried. False after the camera refuses it;
    /// SwitchToAutoIfAble then stops retrying, and only a menu change to "AR" tries again.
    /// </summary>
    private bool? continuousSuccess = null;

    IEnumerator triggerAutoFocus;
    readonly List<IARTarget> activeTargets = new List<IARTarget>();

    void Awake()
    {
        TargetManager.TrackingFoundEvent += AddTracking;
        TargetManager.TrackingLostEvent += RemoveTracking;
        // An extended target is handled the same as a lost one.
        TargetManager.TrackingExtendedEvent += RemoveTracking;
        UIManager.AppMenuTransitionFinished += ChangedMenu;
    }

    void Update()
    {
        if (tracking == false)
        {
            // && binds tighter than ||, so this reads as (touch ended) || (mouse released).
            if (Input.touchCount > 0 && Input.touches[0].phase == TouchPhase.Ended || Input.GetMouseButtonUp(0))
            {
                TriggerAutoFocus();
            }
        }
    }

    void OnDestroy()
    {
        TargetManager.TrackingFoundEvent -= AddTracking;
        TargetManager.TrackingLostEvent -= RemoveTracking;
        TargetManager.TrackingExtendedEvent -= RemoveTracking;
        UIManager.AppMenuTransitionFinished -= ChangedMenu;
    }

    void AddTracking(IARTarget obj)
    {
        this.activeTargets.Add(obj);
        this.tracking = true;
    }

    void RemoveTracking(IARTarget obj)
    {
        this.activeTargets.Remove(obj);
        // Continuous focus comes back only when the last target has left.
        if (this.activeTargets.Count <= 0)
        {
            this.tracking = false; 
            if( !this.continuousSuccess.HasValue || this.continuousSuccess.Value ) { 
                SwitchToAutoIfAble(); 
            }
        }
    }

    void ChangedMenu(string newMenuState)
    {
        if(newMenuState == "AR")
        {
            SwitchToContinuousAuto();
        }
        else
        {
            SwitchToAutoIfAble();
        }
    }

    void TriggerAutoFocus()
    {
        if (tracking == false)
        {
            // A new tap restarts the cycle, so only one one-second wait is running at a time.
            if(triggerAutoFocus != null)
            {
                StopCoroutine(triggerAutoFocus);
            }

            triggerAutoFocus = TriggerAutoFocusAndEnableContinuousFocus();
            StartCoroutine(triggerAutoFocus);
        }
    }

    private IEnumerator TriggerAutoFocusAndEnableContinuousFocus()
    {
        var autoFocusSuccessful = PluginFactory.CameraDevice.SetFocusMode(CameraFocusMode.TRIGGER_AUTO);

        // When the trigger request fails there is no wait; the code falls straight through to
        // continuous mode.
        if (autoFocusSuccessful)
        {
            yield return new WaitForSeconds(1f);
        }

        SwitchToAutoIfAble();
        this.triggerAutoFocus = null;
    }

    private void SwitchToAutoIfAble()
    {
        if(!this.continuousSuccess.HasValue || this.continuousSuccess.Value)
        {
            SwitchToContinuousAuto();
        }
    }

    private void SwitchToContinuousAuto()
    {
        this.continuousSuccess = PluginFactory.CameraDevice.SetFocusMode(CameraFocusMode.CONTINUOUS_AUTO);
    }

}
