/*
 * Attachable form of AnimationEventTriggerImpl, adding only the iCoreBehavior interface.
 */
using UnityEngine;

public class AnimationEventTrigger : AnimationEventTriggerImpl, iCoreBehavior {}
