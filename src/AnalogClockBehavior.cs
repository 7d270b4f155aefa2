/*
 * Lists the AnalogClockBehaviorImpl-based component in the editor's Add Component menu, adding
 * nothing else.
 */
using UnityEngine;

[AddComponentMenu("Galdarix Behaviors/Auto/Analog Clock Behavior")]
public class AnalogClockBehavior : AnalogClockBehaviorImpl, iCoreBehavior {}
