/*
 * Concrete component with an empty body over FollowObjectBehaviorSuperImpl.
 */
using UnityEngine;

public class FollowObjectBehaviorSuper : FollowObjectBehaviorSuperImpl, iCoreBehavior {}
