using UnityEngine;

/// <summary>
/// This behavior returns true when an amount of time (in seconds) has passed since the behavior's activation.
/// </summary>
[AddComponentMenu("Galdarix Behaviors/Trigger/ Fire/Timer Trigger")]
public class TimerTrigger : TimerTriggerImpl, iCoreBehavior {}
