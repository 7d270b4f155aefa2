/*
 * Concrete component with an empty body over RotateTowardsObjectImpl.
 */
using UnityEngine;

public class RotateTowardsObject : RotateTowardsObjectImpl, iCoreBehavior {}
