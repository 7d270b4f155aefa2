/*
 * Menu-listed component whose behavior comes entirely from OnEnableTriggerImpl.
 */
using UnityEngine;

[AddComponentMenu("Galdarix Behaviors/Trigger/ Fire/On Enable Trigger")]
public class OnEnableTrigger : OnEnableTriggerImpl, iCoreBehavior {}
