/*
 * Concrete component with an empty body over DragObjectTriggerImpl.
 */
using UnityEngine;

public class DragObjectTrigger : DragObjectTriggerImpl, iCoreBehavior {}
