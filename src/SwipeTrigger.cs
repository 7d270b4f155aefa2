using UnityEngine;

/// <summary>
/// This behavior returns true when the object detects direction touch of up, down, left, right.
/// </summary>
[AddComponentMenu("Galdarix Behaviors/Trigger/ Fire/Swipe Trigger")]
public class SwipeTrigger : SwipeTriggerImpl, iCoreBehavior {}
