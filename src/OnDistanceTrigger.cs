/*
 * Menu-listed component whose behavior comes entirely from OnDistanceTriggerImpl.
 */
using UnityEngine;

[AddComponentMenu("Galdarix Behaviors/Trigger/ Fire/On Distance Trigger")]
public class OnDistanceTrigger : OnDistanceTriggerImpl, iCoreBehavior {}
