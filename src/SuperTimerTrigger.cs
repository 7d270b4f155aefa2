using UnityEngine;

/// <summary>
/// This behavior returns timer event when a countdown is completed.
/// </summary>

public class SuperTimerTrigger : SuperTimerTriggerImpl, iCoreBehavior {}
