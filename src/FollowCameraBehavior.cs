/*
 * Menu-listed component whose behavior comes entirely from FollowCameraBehaviorImpl.
 */
using UnityEngine;

[AddComponentMenu("Galdarix Behaviors/Auto/Follow Camera Behavior")]
public class FollowCameraBehavior : FollowCameraBehaviorImpl, iCoreBehavior {}
