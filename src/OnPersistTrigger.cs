/*
 * Menu-listed component whose behavior comes entirely from OnPersistTriggerImpl.
 */
using UnityEngine;

[AddComponentMenu("Galdarix Behaviors/Trigger/ Fire/On Persist Trigger")]
public class OnPersistTrigger : OnPersistTriggerImpl, iCoreBehavior {}
