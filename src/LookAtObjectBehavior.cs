/*
 * Menu-listed component whose behavior comes entirely from LookAtObjectBehaviorImpl.
 */
using UnityEngine;

[AddComponentMenu("Galdarix Behaviors/Auto/Look At Object Behavior")]
public class LookAtObjectBehavior : LookAtObjectBehaviorImpl, iCoreBehavior {}
