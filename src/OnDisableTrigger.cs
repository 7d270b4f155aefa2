/*
 * Menu-listed component whose behavior comes entirely from OnDisableTriggerImpl.
 */
using UnityEngine;

[AddComponentMenu("Galdarix Behaviors/Trigger/ Fire/On Disable Trigger")]
public class OnDisableTrigger : OnDisableTriggerImpl, iCoreBehavior {}
