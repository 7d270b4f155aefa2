/*
 * Menu-listed component whose behavior comes entirely from OnStartTriggerImpl.
 */
using UnityEngine;

[AddComponentMenu("Galdarix Behaviors/Trigger/ Fire/On Start Trigger")]
public class OnStartTrigger : OnStartTriggerImpl, iCoreBehavior {}
