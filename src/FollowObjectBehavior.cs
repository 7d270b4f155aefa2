/*
 * Menu-listed component whose behavior comes entirely from FollowObjectBehaviorImpl.
 */
using UnityEngine;

[AddComponentMenu("Galdarix Behaviors/Auto/Follow Object Behavior")]
public class FollowObjectBehavior : FollowObjectBehaviorImpl, iCoreBehavior {}
