/*
 * Concrete component with an empty body over CollisionDetectionTriggerImpl.
 */
using UnityEngine;

public class CollisionDetectionTrigger : CollisionDetectionTriggerImpl, iCoreBehavior {}
