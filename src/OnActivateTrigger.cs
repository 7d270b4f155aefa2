/*
 * Menu-listed component whose behavior comes entirely from OnActivateTriggerImpl.
 */
using UnityEngine;

[AddComponentMenu("Galdarix Behaviors/Trigger/ Fire/On Activate Trigger")]
public class OnActivateTrigger : OnActivateTriggerImpl, iCoreBehavior {}
