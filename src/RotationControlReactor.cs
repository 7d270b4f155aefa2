/*
 * Menu-listed component whose behavior comes entirely from RotationControlReactorImpl.
 */
using UnityEngine;

[AddComponentMenu("Galdarix Behaviors/Reactor/Control/Rotation Control Reactor")]
public class RotationControlReactor : RotationControlReactorImpl, iCoreBehavior {}
