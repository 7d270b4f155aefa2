/*
 * Menu-listed component whose behavior comes entirely from PinchTriggerImpl.
 */
using UnityEngine;

[AddComponentMenu("Galdarix Behaviors/Trigger/ Control/Pinch Trigger")]
public class PinchTrigger : PinchTriggerImpl, iCoreBehavior {}
