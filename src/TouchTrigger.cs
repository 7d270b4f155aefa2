using UnityEngine;

/// <summary>
/// This behavior returns true when the object is touched.
/// </summary>
[AddComponentMenu("Galdarix Behaviors/Trigger/ Fire/Touch Trigger")]
public class TouchTrigger : TouchTriggerImpl, iCoreBehavior {}
