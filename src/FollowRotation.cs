/*
 * Concrete component with an empty body over FollowRotationImpl.
 */
using UnityEngine;

public class FollowRotation : FollowRotationImpl, iCoreBehavior {}
