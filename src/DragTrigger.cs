/*
 * Menu-listed component whose behavior comes entirely from DragTriggerImpl.
 */
using UnityEngine;

[AddComponentMenu("Galdarix Behaviors/Trigger/ Control/Drag Trigger")]
public class DragTrigger : DragTriggerImpl, iCoreBehavior {}
