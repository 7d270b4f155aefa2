/*
 * Menu-listed component whose behavior comes entirely from TurbulenceFieldBehaviorImpl.
 */
using UnityEngine;

[AddComponentMenu("Galdarix Behaviors/Auto/Turbulence Field Behavior")]
public class TurbulenceFieldBehavior : TurbulenceFieldBehaviorImpl, iCoreBehavior {}
