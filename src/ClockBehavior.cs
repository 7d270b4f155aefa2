/*
 * Menu-listed component whose behavior comes entirely from ClockBehaviorImpl.
 */
using UnityEngine;

[AddComponentMenu("Galdarix Behaviors/Auto/Clock Behavior")]
public class ClockBehavior : ClockBehaviorImpl, iCoreBehavior {}
