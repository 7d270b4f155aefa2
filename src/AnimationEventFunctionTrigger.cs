/*
 * Concrete component with an empty body; AnimationEventFunctionTriggerImpl supplies its behavior.
 */
using UnityEngine;

public class AnimationEventFunctionTrigger : AnimationEventFunctionTriggerImpl, iCoreBehavior {}
