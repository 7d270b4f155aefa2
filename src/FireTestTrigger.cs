/*
 * Menu-listed component whose behavior comes entirely from FireTestTriggerImpl.
 */
using UnityEngine;

[AddComponentMenu("Galdarix Behaviors/Trigger/ Fire/Fire Test Trigger")]
public class FireTestTrigger : FireTestTriggerImpl, iCoreBehavior {}
