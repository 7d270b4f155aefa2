/*
 * Menu-listed component whose behavior comes entirely from OrientationChangeTriggerImpl.
 */
using UnityEngine;

[AddComponentMenu("Galdarix Behaviors/Trigger/ Fire/Orientation Change Trigger")]
public class OrientationChangeTrigger : OrientationChangeTriggerImpl, iCoreBehavior {}
