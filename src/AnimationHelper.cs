/*
 * Lets code react to a clip's playback: AddAnimationEvent puts an event on the clip that calls
 * BroadcastStringParameter by name, and that method forwards the event's string to every handler
 * added so far, whichever clip the event came from.
 */
using System;
using UnityEngine;

/// <summary>
/// Helper class to manage animation context while playing
/// </summary>
public class AnimationHelper : MonoBehaviour
{
    public delegate void AnimationTriggerDelegate(String evetParameter);
    private AnimationTriggerDelegate _animationTriggerDelegate;

    private const String FUNCTION_NAME = "BroadcastStringParameter";

    public void AddAnimationEvent(AnimationClip anim, float time, AnimationTriggerDelegate AnimationTriggered, String evetParameter)
    {
        AnimationEvent animationFinishEvent = new AnimationEvent();
        // Removing before adding keeps a handler that is reused for several events from being
        // registered twice.
        _animationTriggerDelegate -= AnimationTriggered;
        _animationTriggerDelegate += AnimationTriggered;
        animationFinishEvent.functionName = FUNCTION_NAME;
        animationFinishEvent.stringParameter = evetParameter;
        animationFinishEvent.time = time;
        anim.AddEvent(animationFinishEvent);
    }

    private void BroadcastStringParameter(String evetParameter)
    {
        _animationTriggerDelegate(evetParameter);
    }
}
