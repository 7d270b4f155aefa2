using UnityEngine;

/// <summary>
/// Touch and release trigger. This behavior returns true when the object is touched, and returns false when the touch is released.
/// </summary>
[AddComponentMenu("Galdarix Behaviors/Trigger/ Fire/Touch And Release Trigger")]
public class TouchAndReleaseTrigger : TouchAndReleaseTriggerImpl, iCoreBehavior {}
