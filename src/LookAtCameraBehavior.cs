/*
 * Menu-listed component whose behavior comes entirely from LookAtCameraBehaviorImpl.
 */
using UnityEngine;

[AddComponentMenu("Galdarix Behaviors/Auto/Look At Camera Behavior")]
public class LookAtCameraBehavior : LookAtCameraBehaviorImpl, iCoreBehavior {}
