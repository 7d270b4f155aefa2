/*
 * Menu-listed component whose behavior comes entirely from FocusUnfocusTriggerImpl.
 */
using UnityEngine;

[AddComponentMenu("Galdarix Behaviors/Trigger/ Fire/Focus Unfocus Trigger")]
public class FocusUnfocusTrigger : FocusUnfocusTriggerImpl, iCoreBehavior {}
